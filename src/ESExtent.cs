using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;

namespace MG4ArcGIS
{
    /// <summary>
    /// ESExtent.
    /// </summary>
    public class ESExtent : IESExtent
    {
        /// <summary>
        /// Environment name.
        /// </summary>
        private const string _EnvironmentName = "extent";

        /// <summary>
        /// Envelope.
        /// </summary>
        private IEnvelope _envelope;

        /// <summary>
        /// Initializes an instance of the ESExtent class.
        /// </summary>
        /// <param name="gpEnvironmentManager">GP environment manager.</param>
        public ESExtent(IGPEnvironmentManager gpEnvironmentManager)
        {
            // The extent is captured once at construction; later changes to the environment are
            // not seen by this object.
            IGPValue gpValue = gpEnvironmentManager.GetGPValue(_EnvironmentName);
            _envelope = GetEnvelope(gpValue);
        }

        /// <summary>
        /// Envelope.
        /// </summary>
        public IEnvelope Envelope
        {
            get { return _envelope; }
        }

        /// <summary>
        /// Get envelope.
        /// </summary>
        /// <param name="gpValue">GP value.</param>
        /// <returns>Envelope.</returns>
        private IEnvelope GetEnvelope(IGPValue gpValue)
        {
            IEnvelope envelope;
            IGPExtent gpExtent = gpValue as IGPExtent;
            esriGPExtentEnum esriGpExtentEnum;
            // The extent kind reported through the out parameter is discarded; only the envelope
            // is kept.
            envelope = gpExtent.GetExtent(out esriGpExtentEnum);
            return envelope;
        }
    }
}
