namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's output geometry dimensions.
    /// </summary>
    public interface IGPOutputGeometryDimensions
    {
        /// <summary>
        /// Retrieves the output geometry dimensions.
        /// </summary>
        string GeometryDimensions { get; }
    }
}
