using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGIS
{
    /// <summary>
    /// ESOverwriteOutput.
    /// </summary>
    public class ESOverwriteOutput : IESOverwriteOutput
    {
        /// <summary>
        /// Value.
        /// </summary>
        private bool _value;

        /// <summary>
        /// Initializes an instance of the ESOverwriteOutput class.
        /// </summary>
        /// <param name="gpEnvironmentManager">GP environment manager.</param>
        public ESOverwriteOutput(ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager gpEnvironmentManager)
        {
            // Unlike the other settings, this one is not found by environment name but read from
            // the geoprocessor settings.
            _value = GetValue(gpEnvironmentManager);
        }

        /// <summary>
        /// Value.
        /// </summary>
        public bool Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Get value.
        /// </summary>
        /// <param name="gpEnvironmentManager">GP environment manager.</param>
        /// <returns>Value.</returns>
        private bool GetValue(ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager gpEnvironmentManager)
        {
            bool value;
            // The manager passed in must also implement IGeoProcessorSettings; otherwise the cast
            // gives null and the next line throws.
            IGeoProcessorSettings geoProcessorSettings = gpEnvironmentManager as IGeoProcessorSettings;
            value = geoProcessorSettings.OverwriteOutput;
            return value;
        }
    }
}
