using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.DataLayer.Vehicles;
using Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.BusinessLogic;
using Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.Config;

namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter
{
    /// <summary>Dependency Factory for this service</summary>
    /// <seealso cref="DependencyFactoryBase{TDependencyFactory}" />
    public sealed class DependencyFactory : DependencyFactoryBase<DependencyFactory>
    {
        /// <summary>Called when dependency factory is initialized.</summary>
        protected override void OnInitialize()
        {
            // Register config
            this.RegisterConfig<IAdapterConfig, AdapterConfig>();
            this.RegisterConfig<IDatabaseConfig, DatabaseConfig>();

            // The vehicle manager holds its SQL connection, so one instance serves all requests.
            this.RegisterTypeAsSingleton<IVehicleManager, VehicleManager>();
            this.RegisterType<IEndPointHandler, MireoEndPointHandler>();
            this.RegisterType<IVehicleAgent, VehicleAgent>();
        }
    }
}
