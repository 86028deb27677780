/*
 * Turns a coordinate-system parameter into a spatial reference with default resolution and
 * tolerance, and records whether that reference is unknown. An output coordinate system left empty
 * is replaced by an unknown coordinate system. IsUnknown is set once from the finished reference.
 */
using ESRI.ArcGIS.Geometry;

namespace MG4ArcGIS
{
    public class SpatialReferenceClass : ISpatialReference
    {
        private ESRI.ArcGIS.Geometry.ISpatialReference _spatialReference;
        private bool _isUnknown;

        public SpatialReferenceClass(ICoordinateSystem coordinateSystem)
        {
            _spatialReference = GetSpatialReference(coordinateSystem);
            _isUnknown = GetIsUnknown(_spatialReference);
        }

        public ESRI.ArcGIS.Geometry.ISpatialReference SpatialReference
        {
            get { return _spatialReference; }
        }

        private ESRI.ArcGIS.Geometry.ISpatialReference GetSpatialReference(ICoordinateSystem coordinateSystem)
        {
            ESRI.ArcGIS.Geometry.ISpatialReference spatialReference;
            // Only the output coordinate system gets the unknown fallback when its reference is
            // null; any other kind is used as given.
            if (coordinateSystem is IESOutputCoordinateSystem && coordinateSystem.SpatialReference == null)
            {
                spatialReference = GetUnknownSpatialReference();
            }
            else
            {
                spatialReference = coordinateSystem.SpatialReference;
            }

            // Sets the XY domain from the reference's horizon, then the default XY and Z
            // resolution, then the default XY and Z tolerance. All of these calls act on the
            // object that is returned.
            ISpatialReferenceResolution spatialReferenceResolution = spatialReference as ISpatialReferenceResolution;
            spatialReferenceResolution.ConstructFromHorizon();
            spatialReferenceResolution.SetDefaultXYResolution();
            spatialReferenceResolution.SetDefaultZResolution();

            ISpatialReferenceTolerance spatialReferenceTolerance = spatialReference as ISpatialReferenceTolerance;
            spatialReferenceTolerance.SetDefaultXYTolerance();
            spatialReferenceTolerance.SetDefaultZTolerance();

            return spatialReference;
        }

        private ESRI.ArcGIS.Geometry.ISpatialReference GetUnknownSpatialReference()
        {
            return new UnknownCoordinateSystemClass();
        }

        public bool IsUnknown
        {
            get { return _isUnknown; }
        }

        /// <summary>
        /// Compares the name with "Unknown", case-sensitively. The result drives the choice of
        /// reference in GetEnvelope and whether GetGeometry projects.
        /// </summary>
        private bool GetIsUnknown(ESRI.ArcGIS.Geometry.ISpatialReference spatialReference)
        {
            return spatialReference.Name == "Unknown";
        }
    }
}
