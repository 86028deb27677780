namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's Z-value environment setting.
    /// </summary>
    public interface IESOutputZFlag
    {
        /// <summary>
        /// Retrieves the Z-value environment setting value.
        /// </summary>
        string Value { get; }
    }
}
