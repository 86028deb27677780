namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) tool's config keyword environment setting value.
    /// </summary>
    public interface IESConfigKeyword
    {
        /// <summary>
        /// Retrieves the config keyword setting value.
        /// </summary>
        string Value { get; }
    }
}
