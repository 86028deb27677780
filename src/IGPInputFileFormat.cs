namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for retrieving the format of a Geoprocessor (GP) tool's input file.
    /// </summary>
    public interface IGPInputFileFormat
    {
        /// <summary>
        /// Retrieves the format (a string description) of an input file.
        /// </summary>
        string FileFormat { get; }
    }
}
