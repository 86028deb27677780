/*
 * Defines the optional, disabled "Output Geometry Dimensions" string parameter and reads its value
 * back at run time. The static GetGPParameterEdit and SetGPParameterIndex are used while the
 * tool's parameter list is built. Later the constructor reads the value at the stored index,
 * checks it against the same coded-value domain, and keeps it for GeometryDimensions. The index is
 * static, so every instance reads whichever position was last set.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGIS
{
    /** Output Geometry Dimensions */
    public class GPOutputGeometryDimensions: IGPOutputGeometryDimensions {

        /// <summary>
        /// Shared by all instances and 0 until SetGPParameterIndex runs, so the index must be set
        /// before any instance is constructed.
        /// </summary>
        private static int _parameterIndex;
        private string _geometryDimensions;

        public GPOutputGeometryDimensions(IParameterValueArray parameterValueArray) 
        {
            IGPValue gpValue = parameterValueArray.GetGPValue(_parameterIndex);
            string geometryDimensions = GetGeometryDimensions(gpValue);
            ValidateGeometryDimensions(geometryDimensions);
            _geometryDimensions = geometryDimensions;
        }

        public static IGPParameterEdit GetGPParameterEdit() 
        {
            IGPParameterEdit gpParameterEdit = new GPParameterClass();

            IGPDataType gpDataType = new GPStringTypeClass();
            IGPCodedValueDomain gpCodedValueDomain = GetGPCodedValueDomain();
            // Code 0 is "2D", the only code in the domain, so the default value is "2D".
            IGPValue gpValue = gpCodedValueDomain.get_Value(0);
            IGPDomain gpDomain = gpCodedValueDomain as IGPDomain;

            gpParameterEdit.Name = "in_output_geometry_dimensions";
            gpParameterEdit.DisplayName = "Output Geometry Dimensions";
            gpParameterEdit.DataType = gpDataType;
            gpParameterEdit.Value = gpValue;
            gpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
            gpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
            gpParameterEdit.Domain = gpDomain;
            // Disabled, so the dialog shows the default value but does not let it be edited.
            gpParameterEdit.Enabled = false;

            return gpParameterEdit;
        }

        private static IGPCodedValueDomain GetGPCodedValueDomain() 
        {
            IGPCodedValueDomain gpCodedValueDomain = new GPCodedValueDomainClass();

            gpCodedValueDomain.AddStringCode("2D", "2D");

            return gpCodedValueDomain;
        }

        public static void SetGPParameterIndex(int index) 
        {
            _parameterIndex = index;
        }

        /** Public Properties */

        public string GeometryDimensions {
            get {
                return _geometryDimensions;
            }
        }

        /* Private Methods */

        private string GetGeometryDimensions(IGPValue gpValue) 
        { 
            string geometryDimensions;

            IGPString gpString = gpValue as IGPString;

            geometryDimensions = gpString.Value;

            return geometryDimensions;
        }

        private void ValidateGeometryDimensions(string geometryDimensions) {

            // A new domain is built on each call, so validation accepts exactly the codes
            // GetGPCodedValueDomain defines.
            IGPCodedValueDomain gpCodedValueDomain = GetGPCodedValueDomain();

            IGPString gpString = new GPStringClass();
            gpString.Value = geometryDimensions;
            IGPValue gpValue = gpString as IGPValue;

            string name = gpCodedValueDomain.FindName(gpValue);

            // FindName returns null for a value outside the domain. A value of "3D", for instance,
            // reaches this branch and raises a GPException that includes the rejected text.
            if (name == null)
            {
                throw new GPException(GPExceptionSeverity.Error,
                    "Invalid Output Geometry Dimensions. Geometry Dimensions Do Not Fall Within Domain Of Valid Values." + ObjectToString.GetNewline() +
                    "geometryDimensions: " + ObjectToString.GetToString(geometryDimensions));
            }
        }
    }
}
