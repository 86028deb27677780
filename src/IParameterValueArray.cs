using System.Linq;
using ESRI.ArcGIS.Geodatabase;

namespace MG4ArcGIS
{
    /// <summary>
    /// Defines how to process tool parameters by accessing the GP value in each parameter.
    /// </summary>
    public interface IParameterValueArray
    {
        /// <summary>
        /// Retrieves a Geoprocessor (GP) value from the GP value of the parameter at the specified parameter index.
        /// </summary>
        /// <param name="parameterIndex">The index of the parameter holding the GP value to retrieve.</param>
        /// <returns>The GP value of the parameter at the parameter index.</returns>
        IGPValue GetGPValue(int parameterIndex);
    }
}
