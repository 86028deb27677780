using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;


namespace MG4ArcGIS
{
    /// <summary>
    /// GP environment manager.
    /// </summary>  
    public class GPEnvironmentManager : IGPEnvironmentManager
    {
        /// <summary>
        /// GP environment manager.
        /// </summary>
        private ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager _gpEnvironmentManager;

        /// <summary>
        /// Initializes an instance of the GPEnvironmentManager class.
        /// </summary>
        /// <param name="gpEnvironmentManager">GP environment manager.</param>
        public GPEnvironmentManager(ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager gpEnvironmentManager)
        {
            // This wraps the ArcObjects manager so the setting classes can look up values by name
            // through one call.
            _gpEnvironmentManager = gpEnvironmentManager;
        }

        /// <summary>
        /// Get GP value.
        /// </summary>
        /// <param name="environmentName">Environment name.</param>
        /// <returns>GP value.</returns>
        public IGPValue GetGPValue(string environmentName)
        {
            IGPValue gpValue;
            // The name must match an environment the session knows; an unknown name leaves nothing
            // to read the value from.
            IGPEnvironment gpEnvironment = _gpEnvironmentManager.FindEnvironment(environmentName);
            gpValue = gpEnvironment.Value;
            return gpValue;
        }
    }
}
