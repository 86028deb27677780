using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGIS
{
    /// <summary>
    /// ESOutputZFlag.
    /// </summary>
    public class ESOutputZFlag : IESOutputZFlag
    {
        /// <summary>
        /// Environment name.
        /// </summary>
        private const string _EnvironmentName = "outputZFlag";

        /// <summary>
        /// Value.
        /// </summary>
        private string _value;

        /// <summary>
        /// Initializes an instance of the ESOutputZFlag class.
        /// </summary>
        /// <param name="gpEnvironmentManager">GP environment manager.</param>
        public ESOutputZFlag(IGPEnvironmentManager gpEnvironmentManager)
        {
            // The Z flag setting is read once at construction, as a string rather than as a
            // boolean.
            IGPValue gpValue = gpEnvironmentManager.GetGPValue(_EnvironmentName);
            _value = GetValue(gpValue);
        }

        /// <summary>
        /// Value.
        /// </summary>
        public string Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Get value.
        /// </summary>
        /// <param name="gpValue">GP value.</param>
        /// <returns>Value.</returns>
        private string GetValue(IGPValue gpValue)
        {
            // The cast expects a string value; any other type gives null and the next line throws.
            IGPString gpString = gpValue as IGPString;
            return gpString.Value;
        }
    }
}
