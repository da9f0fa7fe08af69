/*
 * Runs a timer-driven poll. ExecuteAsync only starts the base timer with config.Timer, and the
 * OnTimerElapsed override does the work on each tick: it pulls the current vehicles from the ISU
 * agent and passes each one to the vehicle agent for update. The two agents and the config are
 * injected once and shared by every tick. Updating can be switched off in config; vehicles are
 * then still fetched and counted, but nothing is sent on.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.DataLayer.Vehicles;
using Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.Config;
using Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi;

namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter
{
    /// <summary>
    /// Background service to poll vehicles and send them for update
    /// </summary>
    internal class CoreService : HostedServiceBase
    {
        #region Private Members

        private readonly IIsuAgent isuAgent;
        private readonly IVehicleAgent vehicleAgent;
        private readonly IAdapterConfig config;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreService"/> class.
        /// </summary>
        /// <param name="isuAgent"></param>
        /// <param name="vehicleAgent"></param>
        /// <param name="config">The config.</param>
        /// <exception cref="System.ArgumentNullException">
        /// isuAgent
        /// or
        /// vehicleAgent
        /// or
        /// config
        /// </exception>
        public CoreService(IIsuAgent isuAgent, IVehicleAgent vehicleAgent, IAdapterConfig config)
        {
            // Failing fast here lets OnTimerElapsed use these fields without null checks.
            this.isuAgent = isuAgent ?? throw new ArgumentNullException(nameof(isuAgent));
            this.vehicleAgent = vehicleAgent ?? throw new ArgumentNullException(nameof(vehicleAgent));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        #endregion Constructor

        #region HostedServiceBase Implementation

        /// <summary>
        /// Core Service Execute Logic
        /// </summary>
        /// <param name="cancellationToken">Service Cancellation Token</param>
        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            // Returns at once; no polling happens on this task, only in the timer callback.
            base.StartTimer(this.config.Timer);

            return Task.CompletedTask;
        }

        protected override void OnTimerElapsed(object state)
        {
            // GetVehicles throws on login, transport or deserialize failures; nothing here catches
            // that, so such a tick ends before any update.
            var vehicles = isuAgent.GetVehicles();
            // The agent returns null for an empty reply, so both null and an empty array end the
            // tick here.
            if (vehicles == null || !vehicles.Any())
            {
                Logger.Info("No vehicles was found");
                return;
            }
            Logger.Info($"Get Vehicles returns {vehicles.Length} vehicles");

            // Checked after the fetch, so with UpdateVehicles off the agent still logs in and
            // fetches on every tick.
            if (!config.UpdateVehicles)
            {
                Logger.Info("Skip update vehicles by configuration");
                return;
            }

            Logger.Info($"Send Vehicles for update");
            foreach (var vehicle in vehicles)
            {
                // Each vehicle has its own try, so one failed update is logged as a warning and
                // the loop goes on; if the second of three fails, the first and third are still
                // updated.
                try
                {
                    vehicleAgent.Update(vehicle);
                }
                catch (Exception ex)
                {
                    Logger.Warn($"Error on update vehicle {vehicle}", ex);
                }
            }
        }

        #endregion HostedServiceBase Implementation
    }
}
