/*
 * Declares the derived double output that reports the minimum average point spacing, and fills it
 * once the output feature class is written. GetGPParameterEdit and SetGPParameterIndex run while
 * the parameter list is built. SetMinAvgPtSpc runs after the features are flushed and copies
 * MinAvgPtSpc from the output feature class into the value at the stored index.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGIS
{
    /** Output Minimum Average Point Spacing */
    public static class GPOutputMinAvgPtSpc
    {

        private static int _parameterIndex;

        public static IGPParameterEdit GetGPParameterEdit() 
        {
            IGPParameterEdit gpParameterEdit = new GPParameterClass();

            IGPDataType gpDataType = new GPDoubleTypeClass();
            IGPValue gpValue = new GPDoubleClass();

            gpParameterEdit.Name = "output_min_avg_pt_spc";
            gpParameterEdit.DisplayName = "Average Point Spacing";
            gpParameterEdit.DataType = gpDataType;
            gpParameterEdit.Value = gpValue;
            gpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
            // A derived output is set by the tool and is never entered by the user.
            gpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeDerived;

            return gpParameterEdit;
        }

        public static void SetGPParameterIndex(int index)
        {
            _parameterIndex = index;
        }

        public static void SetMinAvgPtSpc(IParameterValueArray parameterValueArray, IGPOutputFeatureClass gpOutputFeatureClass) 
        {
            IGPValue gpValue = parameterValueArray.GetGPValue(_parameterIndex);
            // This assumes the value at the index is a GPDouble, as GetGPParameterEdit defines it.
            IGPDouble gpDouble = gpValue as IGPDouble;
            gpDouble.Value = gpOutputFeatureClass.MinAvgPtSpc;
        }
    }
}
