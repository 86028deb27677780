using ESRI.ArcGIS.Geodatabase;

namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's output features.
    /// </summary>
    public interface IGPOutputFeatureClass
    {
        /// <summary>
        /// Retrieves the output features.
        /// </summary>
        IFeatureClass FeatureClass { get; }
        
        // Retrieves the minimum average value of the point spacing. 
        double MinAvgPtSpc { get;  }
    }
}
