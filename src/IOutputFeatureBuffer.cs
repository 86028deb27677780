using ESRI.ArcGIS.Geodatabase;

namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for accessing an output feature buffer.
    /// </summary>
    public interface IOutputFeatureBuffer
    {
        /// <summary>
        /// Retrieves the feature buffer associated with the interface.
        /// </summary>
        IFeatureBuffer FeatureBuffer { get; }
    }
}
