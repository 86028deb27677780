using System;
using ESRI.ArcGIS.Geodatabase;

namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for adding, setting, and retrieving the properties and values of a Geoprocessor (GP) environment.
    /// </summary>
    public interface IGPEnvironmentManager
    {
        /// <summary>
        /// Retrieves the specified GP environment's name and value.
        /// </summary>
        /// <param name="environmentName">The name of the GP environment.</param>
        /// <returns>The GP environment's name and value.</returns>
        IGPValue GetGPValue(String environmentName);
    }
}
