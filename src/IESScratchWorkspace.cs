namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's scratch workspace environment setting value.
    /// </summary>
    public interface IESScratchWorkspace
    {
        /// <summary>
        /// Retrieves the scratch workspace setting value.
        /// </summary>
        string Path { get; }
    }
}
