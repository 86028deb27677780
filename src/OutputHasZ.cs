/*
 * Decides once, at construction, whether output shapes carry Z by combining the dimensions
 * parameter with the environment's Z flag.
 */
namespace MG4ArcGIS
{
    public class OutputHasZ : IOutputHasZ
    {
        private bool _hasZ;

        public OutputHasZ(IGPOutputGeometryDimensions gpOutputGeometryDimensions, IESOutputZFlag esOutputZFlag)
        {
            _hasZ = GetHasZ(gpOutputGeometryDimensions, esOutputZFlag);
        }

        public bool HasZ
        {
            get { return _hasZ; }
        }

        /// <summary>
        /// Rejects 2D with the flag Enabled and 3D with the flag Disabled; &amp;&amp; binds tighter
        /// than ||, so each pair is tested as a unit. Every other combination follows the
        /// dimensions alone: 3D gives true and any other value gives false, whatever the flag
        /// holds.
        /// </summary>
        private bool GetHasZ(IGPOutputGeometryDimensions gpOutputGeometryDimensions, IESOutputZFlag esOutputZFlag)
        {
            bool hasZ;
            if (gpOutputGeometryDimensions.GeometryDimensions == "2D" && esOutputZFlag.Value == "Enabled" || gpOutputGeometryDimensions.GeometryDimensions == "3D" && esOutputZFlag.Value == "Disabled")
            {
                throw new GPException(GPExceptionSeverity.Error, "Conflicting Input Settings." + ObjectToString.GetNewline() + "gpOutputGeometryDimensions.GeometryDimensions: " + ObjectToString.GetToString(gpOutputGeometryDimensions.GeometryDimensions) + "esOutputZFlag: " + ObjectToString.GetToString(esOutputZFlag));
            }
            else
            {
                hasZ = gpOutputGeometryDimensions.GeometryDimensions == "3D";
            }
            return hasZ;
        }
    }
}
