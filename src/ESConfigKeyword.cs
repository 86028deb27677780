using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGIS
{
    /// <summary>
    /// ESConfigKeyword.
    /// </summary>
    public class ESConfigKeyword : IESConfigKeyword
    {
        /// <summary>
        /// Environment name.
        /// </summary>
        private const string _EnvironmentName = "configKeyword";

        /// <summary>
        /// Value.
        /// </summary>
        private string _value;

        /// <summary>
        /// Initializes an instance of the ESConfigKeyword class.
        /// </summary>
        /// <param name="gpEnvironmentManager">GP environment manager.</param>
        public ESConfigKeyword(IGPEnvironmentManager gpEnvironmentManager)
        {
            // The setting is read once, here, so Value keeps what the session held when this
            // object was built, even if the setting changes later.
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
            // The cast expects the environment to hold a string; any other value type gives null
            // and the next line then throws.
            IGPString gpString = gpValue as IGPString;
            return gpString.Value;
        }
    }
}
