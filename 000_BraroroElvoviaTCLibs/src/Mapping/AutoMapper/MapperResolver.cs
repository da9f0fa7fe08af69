using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;

namespace Braroro.Elvovia.TC.Libs.Mapping.AutoMapper
{
    /// <summary>
    /// <see cref="IMapperResolver"/> over all registered <see cref="MapperConfigBase"/> profiles.
    /// </summary>
    public class MapperResolver : IMapperResolver
    {
        private readonly IMapper mapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapperResolver"/> class.
        /// </summary>
        public MapperResolver(IEnumerable<IMapperConfig> configs)
        {
            var profiles = (configs ?? throw new ArgumentNullException(nameof(configs))).OfType<MapperConfigBase>().ToList();
            profiles.ForEach(profile => profile.RegisterMappings());
            mapper = new MapperConfiguration(cfg => cfg.AddProfiles(profiles)).CreateMapper();
        }

        /// <inheritdoc/>
        public T Map<T>(object source) => mapper.Map<T>(source);
    }
}
