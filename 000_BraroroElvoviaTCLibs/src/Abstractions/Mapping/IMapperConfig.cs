namespace Braroro.Elvovia.TC.Libs.Abstractions.Mapping
{
    /// <summary>
    /// A set of mappings between data models.
    /// </summary>
    public interface IMapperConfig
    {
    }
}
