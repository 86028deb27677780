namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's overwrite output environment setting value.
    /// </summary>
    public interface IESOverwriteOutput
    {
        /// <summary>
        /// Retrieves the overwrite output environment setting value.
        /// </summary>
        bool Value { get; }
    }
}
