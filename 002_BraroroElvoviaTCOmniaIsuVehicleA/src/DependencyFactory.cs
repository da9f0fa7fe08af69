/*
 * Builds the adapter's dependencies when the factory initializes: config types first, then the
 * AutoMapper configuration as a named singleton, then the ISU and vehicle agents, and last the
 * hosted CoreService. CoreService and IsuAgent receive their agents and configs from these
 * registrations.
 */
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.DataLayer.Vehicles;
using Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.Config;
using Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi;
using Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi.Mapping;

namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter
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
            // IsuRestConfig is registered under both IIsuRestConfig and IRestClientConfiguration,
            // so one config type serves the agent's endpoints and the REST client's settings.
            this.RegisterConfig<IIsuRestConfig, IRestClientConfiguration, IsuRestConfig>();

            // Register Mapper Configuration for Auto Mapper
            this.RegisterTypeAsSingleton<IMapperConfig, MapperConfig>(typeof(MapperConfig).FullName);

            RegisterType<IIsuAgent, IsuAgent>();
            // DatabaseConfig is registered next to VehicleAgent, the data-layer type that
            // CoreService uses to update vehicles.
            this.RegisterConfig<IDatabaseConfig, DatabaseConfig>();
            RegisterType<IVehicleAgent, VehicleAgent>();

            // Register Core Service
            this.RegisterService<CoreService>();
        }
    }
}
