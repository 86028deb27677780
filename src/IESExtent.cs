using ESRI.ArcGIS.Geometry;

namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) tool's extent environment setting value.
    /// </summary>
    public interface IESExtent
    {
        /// <summary>
        /// Retrieves the extent setting value.
        /// </summary>
        IEnvelope Envelope { get; }
    }
}
