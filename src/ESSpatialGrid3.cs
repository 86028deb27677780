using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGIS
{
    /// <summary>
    /// ESSpatialGrid3.
    /// </summary>
    public class ESSpatialGrid3 : IESSpatialGrid3, IESSpatialGrid
    {
        /// <summary>
        /// Environment name.
        /// </summary>
        private const string _EnvironmentName = "spatialGrid3";

        /// <summary>
        /// Value.
        /// </summary>
        private double _value;

        /// <summary>
        /// Initializes an instance of the ESSpatialGrid3 class.
        /// </summary>
        /// <param name="gpEnvironmentManager">GP environment manager.</param>
        public ESSpatialGrid3(IGPEnvironmentManager gpEnvironmentManager)
        {
            // Grid size 3 is read once at construction and held as a double.
            IGPValue gpValue = gpEnvironmentManager.GetGPValue(_EnvironmentName);
            _value = GetValue(gpValue);
        }

        /// <summary>
        /// Value.
        /// </summary>
        public double Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Get value.
        /// </summary>
        /// <param name="gpValue">GP value.</param>
        /// <returns>Value.</returns>
        private double GetValue(IGPValue gpValue)
        {
            // The cast expects a double value; any other type gives null and the next line throws.
            IGPDouble gpDouble = gpValue as IGPDouble;
            return gpDouble.Value;
        }
    }
}
