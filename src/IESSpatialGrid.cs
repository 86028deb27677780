namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's spatial grid index environment setting value.
    /// </summary>
    public interface IESSpatialGrid
    {
        /// <summary>
        /// Retrieves the spatial grid index environment setting value.
        /// </summary>
        double Value { get; }
    }
}
