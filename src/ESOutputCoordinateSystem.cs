using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;

namespace MG4ArcGIS
{
    /// <summary>
    /// ESOutputCoordinateSystem.
    /// </summary>
    public class ESOutputCoordinateSystem : IESOutputCoordinateSystem, ICoordinateSystem
    {
        /// <summary>
        /// Environment name.
        /// </summary>
        private const string _EnvironmentName = "outputCoordinateSystem";

        /// <summary>
        /// Spatial reference.
        /// </summary>
        private ESRI.ArcGIS.Geometry.ISpatialReference _spatialReference;

        /// <summary>
        /// Initializes an instance of the ESOutputCoordinateSystem class.
        /// </summary>
        /// <param name="gpEnvironmentManager">GP environment manager.</param>
        public ESOutputCoordinateSystem(IGPEnvironmentManager gpEnvironmentManager)
        {
            // The output coordinate system is read once at construction and held for the life of
            // this object.
            IGPValue gpValue = gpEnvironmentManager.GetGPValue(_EnvironmentName);
            _spatialReference = GetSpatialReference(gpValue);
        }

        /// <summary>
        /// Spatial reference.
        /// </summary>
        public ESRI.ArcGIS.Geometry.ISpatialReference SpatialReference
        {
            get { return _spatialReference; }
        }

        /// <summary>
        /// Get spatial reference.
        /// </summary>
        /// <param name="gpValue">GP value.</param>
        /// <returns>Spatial reference.</returns>
        private ESRI.ArcGIS.Geometry.ISpatialReference GetSpatialReference(IGPValue gpValue)
        {
            ESRI.ArcGIS.Geometry.ISpatialReference spatialReference;
            // The environment value must be a coordinate system; otherwise the cast gives null and
            // reading SpatialReference throws.
            IGPCoordinateSystem gpCoordinateSystem = gpValue as IGPCoordinateSystem;
            spatialReference = gpCoordinateSystem.SpatialReference;
            return spatialReference;
        }
    }
}
