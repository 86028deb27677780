using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's output coordinate system environment setting value.
    /// </summary>
    public interface ICoordinateSystem
    {
        // Retrieves the output coordinate system environment setting value. 
        ESRI.ArcGIS.Geometry.ISpatialReference SpatialReference {
            // The coordinate system for output features; it may be null when the environment
            // setting is not set.
            get;
        }
    }

    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's output coordinate system environment setting value.
    /// </summary>
    public interface IESOutputCoordinateSystem : ICoordinateSystem
    {
    }

    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's input coordinate system parameter value.
    /// </summary>
    public interface IGPInputCoordinateSystem : ICoordinateSystem
    {
    }
  }
