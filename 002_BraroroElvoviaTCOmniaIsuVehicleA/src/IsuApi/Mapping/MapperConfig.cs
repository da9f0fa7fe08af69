using System;
using System.Globalization;
using AutoMapper;
using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;
using Braroro.Elvovia.TC.Libs.Mapping.AutoMapper;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.Config;
using Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi.DataModel;

namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi.Mapping
{
    /// <summary>
    /// Configuration for data model mapping (Api/Db)
    /// </summary>
    internal class MapperConfig : MapperConfigBase
    {
        /// <summary>
        /// The configured subsystem, type and status are applied to every mapped vehicle.
        /// </summary>
        public readonly IAdapterConfig config;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapperConfig"/> class.
        /// </summary>
        public MapperConfig(IAdapterConfig config)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        /// <summary>
        /// Override this method in a derived class to register the current <see cref="T:AutoMapper.Profile" />.
        /// </summary>
        /// <remarks>
        /// This method will be called through the static/non-static <see cref="IMapper"/> method recommended in 
        /// <see cref="T:AutoMapper.IConfiguration" /> to create the mapping configuration per profile (user). </remarks>
        protected override void OnRegisterMappings()
        {
            // Numeric fields arrive as strings; coordinates use invariant culture so "31.5" parses
            // the same on any host locale, while the angle and timestamp use the current culture.
            CreateMap<DataModel.Vehicle, Libs.DataModels.Vehicle>()
                .ForMember(m => m.ExternalCode, opt => opt.MapFrom(src => src.Id))
                .ForMember(m => m.PlateNumber, opt => opt.MapFrom(src => src.PlateNumber))
                .ForMember(m => m.Description, opt => opt.MapFrom(src => src.VehicleDetails))
                .ForMember(m => m.Heading, opt => opt.MapFrom(src => int.Parse(src.Angle)))
                .ForMember(m => m.Position, opt => opt.MapFrom(src =>
                    new TC.Libs.Abstractions.SpatialReference.GeographyPoint
                    {
                        Longitude = double.Parse(src.Longitude, CultureInfo.InvariantCulture),
                        Latitude = double.Parse(src.Latitude, CultureInfo.InvariantCulture)
                    }))
                .ForMember(m => m.LastUpdateTime, opt => opt.MapFrom(src => long.Parse(src.LastUpdateTimestamp).UnixTimeToDateTime()))
                .ForMember(m => m.StatusTime, opt => opt.MapFrom(src => long.Parse(src.LastUpdateTimestamp).UnixTimeToDateTime()))
                .ForMember(m => m.SubSystemID, opt => opt.MapFrom(src => config.SubSystemID))
                .ForMember(m => m.Type, opt => opt.MapFrom(src => config.VehicleType))
                .ForMember(m => m.Status, opt => opt.MapFrom(src => config.VehicleStatus));
        }
    }
}
