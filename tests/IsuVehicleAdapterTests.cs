/*
 * The vehicle adapter is started with its data source at fixture.IsuUrl and a timer that fires at
 * once and then every 100 ms. Because ticks run on their own, the tests poll fixture.Sql or the
 * fixture.Isu.Logins counter with StandInsFixture.Until. They do not wait fixed times. Each test
 * disposes the app before asserting, so no further tick runs during the checks.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.Abstractions;
using Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter;
using Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Braroro.Elvovia.TC.Tests
{
    /// <summary>
    /// The ISU vehicle adapter (002), started as its Program does.
    /// </summary>
    public class IsuVehicleAdapterTests : IClassFixture<StandInsFixture>
    {
        private const string Folder = "002_BraroroElvoviaTCOmniaIsuVehicleA";
        private readonly StandInsFixture fixture;

        public IsuVehicleAdapterTests(StandInsFixture fixture) => this.fixture = fixture;

        /// <summary>
        /// The fixed timer and base URL settings are appended after the caller's settings.
        /// </summary>
        private Task<Microsoft.AspNetCore.Builder.WebApplication> Start(params string[] settings)
            => fixture.StartService(DependencyFactory.Instance, Folder, settings.Concat(new[]
            {
                $"--IsuRestConfig:BaseUrl={fixture.IsuUrl}", "--AdapterConfig:Timer:DueTime=0", "--AdapterConfig:Timer:Period=100"
            }).ToArray());

        [Fact]
        public async Task Tick_WritesIsuVehiclesToDatabaseAndDataFiles()
        {
            // The Data folder is relative to the current directory; it is cleared so the file
            // checks at the end prove that this run wrote them.
            if (Directory.Exists("Data"))
            {
                Directory.Delete("Data", true);
            }

            await using (await Start())
            {
                // Waiting for two rows with SubSystemID 3 shows that a tick finished writing.
                await StandInsFixture.Until(() => fixture.Sql.Vehicles.Count(v => v.SubSystemID == 3) == 2);
            }

            var vehicle = fixture.Sql.Vehicles.Single(v => v.ExternalCode == "1001" && v.SubSystemID == 3);
            Assert.Equal(("AB123CD", "ISU 1001", 90, 45.469, 9.195, 2, 1), (vehicle.PlateNumber, vehicle.Description, vehicle.Heading, vehicle.Latitude, vehicle.Longitude, vehicle.Type, vehicle.Status));
            Assert.Equal(new System.DateTime(2026, 12, 18, 8, 0, 0), vehicle.LastUpdateTime);
            Assert.All(new[] { "LoginResponse.json", "VehiclesResponse.json", "Vehicles.json" }, file => Assert.True(File.Exists(Path.Combine("Data", file))));
        }

        [Fact]
        public async Task Tick_WithUpdateVehiclesFalseOrNoVehicles_WritesNothingToDatabase()
        {
            // The count is taken before start; two more logins show that the timer has run at
            // least twice.
            var logins = fixture.Isu.Logins;
            // SubSystemIDs 42 and 43 are not used by any other run, so the final check can see
            // whether either run wrote rows.
            await using (await Start("--AdapterConfig:UpdateVehicles=false", "--AdapterConfig:SubSystemID=42"))
            {
                await StandInsFixture.Until(() => fixture.Isu.Logins >= logins + 2);
            }

            var vehicles = fixture.Isu.Vehicles;
            // The empty list is swapped in and restored in finally, so other tests sharing the
            // fixture still see the seeded vehicles.
            fixture.Isu.Vehicles = new JsonArray();
            try
            {
                logins = fixture.Isu.Logins;
                await using (await Start("--AdapterConfig:SubSystemID=43"))
                {
                    await StandInsFixture.Until(() => fixture.Isu.Logins >= logins + 2);
                }
            }
            finally
            {
                fixture.Isu.Vehicles = vehicles;
            }

            Assert.DoesNotContain(fixture.Sql.Vehicles, v => v.SubSystemID == 42 || v.SubSystemID == 43);
        }

        [Fact]
        public async Task FailingLogin_ThrowsValidationException_AndNextTickRuns()
        {
            // The login endpoint is overridden so that every login fails.
            await using (var app = await Start("--IsuRestConfig:EndPointLogin=api.php?cmd=USER_LOGIN,isu,wrong"))
            {
                // A direct GetVehicles call surfaces the failure as ValidationException; the wait
                // after it shows that later timer ticks still try to log in.
                Assert.Throws<ValidationException>(() => app.Services.GetRequiredService<IIsuAgent>().GetVehicles());
                var logins = fixture.Isu.Logins;
                await StandInsFixture.Until(() => fixture.Isu.Logins >= logins + 2);
            }
        }
    }
}
