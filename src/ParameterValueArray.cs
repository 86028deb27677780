/*
 * Reads geoprocessing parameter values by position, unpacking each one through the GP utilities so
 * callers get the value rather than the parameter object.
 */
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGIS
{
    public class ParameterValueArray : IParameterValueArray
    {
        private IGPUtilities _gpUtilities;
        private IArray _parameterValueArray;

        public ParameterValueArray(IGPUtilities gpUtilities, IArray parameterValueArray)
        {
            _gpUtilities = gpUtilities;
            _parameterValueArray = parameterValueArray;
        }

        public IGPValue GetGPValue(int parameterIndex)
        {
            IGPValue gpValue;
            // The element is cast with as, so an element that is not an IGPParameter reaches
            // UnpackGPValue as null.
            IGPParameter gpParameter = _parameterValueArray.get_Element(parameterIndex) as IGPParameter;
            gpValue = _gpUtilities.UnpackGPValue(gpParameter);
            return gpValue;
        }
    }
}
