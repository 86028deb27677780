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

    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's first spatial grid index environment setting value.
    /// </summary>
    public interface IESSpatialGrid1 : IESSpatialGrid
    {
    }

    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's second spatial grid index environment setting value.
    /// </summary>
    public interface IESSpatialGrid2 : IESSpatialGrid
    {
    }

    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's third spatial grid index environment setting value.
    /// </summary>
    public interface IESSpatialGrid3 : IESSpatialGrid
    {
    }
}
