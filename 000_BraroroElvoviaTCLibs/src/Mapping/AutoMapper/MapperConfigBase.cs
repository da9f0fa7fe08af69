using AutoMapper;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;

namespace Braroro.Elvovia.TC.Libs.Mapping.AutoMapper
{
    /// <summary>
    /// AutoMapper profile whose mappings are registered when the mapper is built, once the
    /// derived constructor has set its fields.
    /// </summary>
    public abstract class MapperConfigBase : Profile, IMapperConfig
    {
        /// <summary>Registers the mappings of this profile.</summary>
        protected abstract void OnRegisterMappings();

        internal void RegisterMappings() => OnRegisterMappings();
    }
}
