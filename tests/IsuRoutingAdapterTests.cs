/*
 * Each test starts the routing adapter through fixture.StartService, with the routing base URL set
 * to fixture.MireoUrl. It then calls the adapter's GetIsusMission endpoint over HTTP and checks
 * the JSON against rows in fixture.Sql and routes computed by fixture.Mireo. One test starts a
 * second SqlServerStandIn whose password it changes while the adapter runs. The last test skips
 * HTTP and drives IVehicleAgent from the app's own service provider.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.DataLayer.Vehicles;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter;
using Braroro.Elvovia.TC.StandIns;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Braroro.Elvovia.TC.Tests
{
    /// <summary>
    /// The ISU routing adapter (001), started as its Program does, and the data layer under it.
    /// </summary>
    public class IsuRoutingAdapterTests : IClassFixture<StandInsFixture>
    {
        private const string Folder = "001_BraroroElvoviaTCOmniaIsuRoutingA";
        private readonly StandInsFixture fixture;

        public IsuRoutingAdapterTests(StandInsFixture fixture) => this.fixture = fixture;

        /// <summary>
        /// The caller's settings go first and the routing base URL is appended after them, so every
        /// adapter started here reaches fixture.Mireo.
        /// </summary>
        private Task<WebApplication> StartAdapter(params string[] settings)
            => fixture.StartService(DependencyFactory.Instance, Folder, settings.Append($"--AdapterConfig:MireoRest:BaseUrl={fixture.MireoUrl}route/v1/driving/").ToArray());

        private static async Task<JArray> GetIsusMission(WebApplication app, string eventCode)
        {
            using (var client = new HttpClient())
            {
                // The search radius is fixed at 5000, and the body must be a JSON array, or
                // JArray.Parse throws.
                return JArray.Parse(await client.GetStringAsync($"{app.Urls.First()}/api/IsuRouting/GetIsusMission?searchRadius=5000&eventCode={eventCode}"));
            }
        }

        private async Task<JArray> GetIsusMission(string eventCode, params string[] settings)
        {
            // await using stops and disposes the adapter after this single request, so each call
            // runs its own service.
            await using (var app = await StartAdapter(settings))
            {
                return await GetIsusMission(app, eventCode);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task GetIsusMission_ReturnsRoutesOfVehiclesOfTheTypeWithinTheRadius(bool asyncRequest)
        {
            // This runs once with AsyncRequest false and once with true; both must give the same
            // routes.
            var routes = await GetIsusMission("EV-001", $"--AdapterConfig:MireoRest:AsyncRequest={asyncRequest}");

            // The IDs are sorted first, so the order in which the adapter lists routes does not
            // matter.
            Assert.Equal(new[] { 1, 2 }, routes.Select(r => (int)r["vehicleId"]).OrderBy(id => id));
            var vehicle = fixture.Sql.Vehicles.Single(v => v.VehicleID == 2);
            // The expected distance and duration come from the same Route computation the adapter
            // should trigger, taking longitude before latitude for both points.
            var expected = fixture.Mireo.Route(vehicle.Longitude, vehicle.Latitude, 9.19, 45.4642);
            var route = routes.Single(r => (int)r["vehicleId"] == 2);
            Assert.Equal(("Ambulance 02", expected.Distance, expected.Duration), ((string)route["vehicleName"], (double)route["distance"], (double)route["duration"]));
        }

        [Fact]
        public async Task GetIsusMission_UnknownEventOrWrongDatabasePassword_ReturnsEmptyList()
        {
            Assert.Empty(await GetIsusMission("UNKNOWN"));
            // Only connection 1 gets WrongSecret as its password; the endpoint must then answer
            // with an empty list rather than an error.
            Assert.Empty(await GetIsusMission("EV-001", $"--DatabaseConfig:Connections:1:Password={StandInsFixture.WrongSecret}"));
        }

        [Fact]
        public async Task GetIsusMission_EventDatabaseRefusedAtFirst_ReturnsRoutesOnceItAccepts()
        {
            // ReadSettings returns a fresh copy, so the password changes below affect only the
            // extra server built from this section.
            var settings = StandInsFixture.ReadSettings().GetSection("SqlServer");
            var password = settings["Password"];
            settings["Password"] = "Refused";
            var misticSql = new SqlServerStandIn(settings, StandInsFixture.ReadData());
            var port = misticSql.Start(0);
            // Only connection 0 is pointed at the extra server; connection 1 still uses
            // fixture.Sql from StartService.
            await using (var app = await StartAdapter($"--DatabaseConfig:Connections:0:Server=127.0.0.1,{port}"))
            {
                Assert.Empty(await GetIsusMission(app, "EV-001"));
                // This writes the original password back into the section object the running
                // server was given, so its next login check accepts.
                settings["Password"] = password;
                // Skips the pool's wait after a failed login.
                SqlConnection.ClearAllPools();
                // The same adapter instance must recover without a restart and return both routes.
                Assert.Equal(2, (await GetIsusMission(app, "EV-001")).Count);
            }
            misticSql.Stop();
        }

        [Fact]
        public async Task VehicleAgent_UpdateInsertsThenUpdates_AndSelectReadsTheType()
        {
            await using (var app = await fixture.StartService(DependencyFactory.Instance, Folder))
            {
                var agent = app.Services.GetRequiredService<IVehicleAgent>();
                // GeographyPoint takes latitude first, as the check on Latitude 45.2 shows.
                var vehicle = new Vehicle { ExternalCode = "X-1", SubSystemID = 9, Type = 7, Description = "Test", Position = new GeographyPoint(45.1, 9.1), LastUpdateTime = DateTime.UtcNow, StatusTime = DateTime.UtcNow };
                agent.Update(vehicle);
                vehicle.Position = new GeographyPoint(45.2, 9.2);
                agent.Update(vehicle);

                var selected = agent.Select(7).Single();
                Assert.Equal(("Test", 45.2, 9.2), (selected.Description, selected.Position.Latitude, selected.Position.Longitude));
            }
        }
    }
}
