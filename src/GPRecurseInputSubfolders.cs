/*
 * Declares the optional boolean "Recurse Input Subfolders" parameter, which defaults to false, and
 * reads its value at run time. GetGPParameterEdit supplies the definition, and SetGPParameterIndex
 * stores its position in a static field. The constructor reads the value at that position, and
 * InputFileArray uses RecurseSubfolders to choose between searching only the top folder and
 * searching all subfolders.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGIS
{
    /** Recurse Input Subfolders */
    public class GPRecurseInputSubfolders: IGPRecurseInputSubfolders 
    {
        /// <summary>
        /// Static and shared by all instances; it is 0 until SetGPParameterIndex is called.
        /// </summary>
        private static int _parameterIndex;
        private bool _recurseSubfolders;

        public GPRecurseInputSubfolders(IParameterValueArray parameterValueArray) 
        {
            IGPValue gpValue = parameterValueArray.GetGPValue(_parameterIndex);
            _recurseSubfolders = GetRecurseSubfolders(gpValue);
        }

        public static IGPParameterEdit GetGPParameterEdit() 
        {
            IGPParameterEdit gpParameterEdit = new GPParameterClass();

            IGPDataType gpDataType = new GPBooleanTypeClass();
            IGPBoolean gpBoolean = new GPBooleanClass();
            gpBoolean.Value = false;
            IGPValue gpValue = gpBoolean as IGPValue;

            gpParameterEdit.Name = "recurse_in_input_subfolders";
            gpParameterEdit.DisplayName = "Recurse Input Subfolders";
            gpParameterEdit.DataType = gpDataType;
            gpParameterEdit.Value = gpValue;
            gpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
            gpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;

            return gpParameterEdit;
        }

        public static void SetGPParameterIndex(int index) 
        {
            _parameterIndex = index;
        }

        /** Public Properties */

        public bool RecurseSubfolders {
            get {
                return _recurseSubfolders;
            }
        }

        /* Private Methods */

        private bool GetRecurseSubfolders(IGPValue gpValue) 
        {
            bool recurseSubfolders;

            // This assumes the value at the stored index is a GPBoolean, matching the data type
            // defined above.
            IGPBoolean gpBoolean = gpValue as IGPBoolean;

            recurseSubfolders = gpBoolean.Value;

            return recurseSubfolders;
        }
    }
}
