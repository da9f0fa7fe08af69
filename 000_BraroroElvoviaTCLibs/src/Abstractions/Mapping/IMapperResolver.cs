namespace Braroro.Elvovia.TC.Libs.Abstractions.Mapping
{
    /// <summary>
    /// Maps objects with all registered <see cref="IMapperConfig"/>.
    /// </summary>
    public interface IMapperResolver
    {
        /// <summary>Maps the source to a new <typeparamref name="T"/>.</summary>
        T Map<T>(object source);
    }
}
