/*
 * Defines and reads an input-file-format string parameter whose only allowed value is the code
 * "SID". The same coded value domain, rebuilt each time by GetGPCodedValueDomain, supplies the
 * parameter's default and later checks the value read in the constructor, so the list of codes
 * lives in one place. The parameter position is kept in a static field that SetGPParameterIndex
 * must set before construction.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGIS
{
    /// <summary>
    /// GP input file format.
    /// </summary>
    public class GPInputFileFormat : IGPInputFileFormat
    {
        /// <summary>
        /// Parameter index.
        /// </summary>
        private static int _parameterIndex;

        /// <summary>
        /// File format.
        /// </summary>
        private string _fileFormat;

        /// <summary>
        /// Initializes an instance of the GPInputFileFormat class.
        /// </summary>
        /// <param name="parameterValueArray">Parameter value array.</param>
        public GPInputFileFormat(IParameterValueArray parameterValueArray)
        {
            // The index comes from the static field and is 0 if SetGPParameterIndex was not
            // called.
            IGPValue gpValue = parameterValueArray.GetGPValue(_parameterIndex);
            string fileFormat = GetFileFormat(gpValue);
            // Validation runs before the field is assigned, so an instance never holds a format
            // outside the domain, and a bad value ends the constructor with an Error-severity
            // GPException.
            ValidateFileFormat(fileFormat);
            _fileFormat = fileFormat;
        }

        /// <summary>
        /// Get GP parameter edit.
        /// </summary>
        /// <returns>IGPParameterEdit.</returns>
        static public IGPParameterEdit GetGPParameterEdit()
        {
            IGPParameterEdit gpParameterEdit = new GPParameterClass();
            IGPDataType gpDataType = new GPStringTypeClass();
            IGPCodedValueDomain gpCodedValueDomain = GetGPCodedValueDomain();
            // The default value is the first code in the domain, which is "SID".
            IGPValue gpValue = gpCodedValueDomain.get_Value(0);
            IGPDomain gpDomain = gpCodedValueDomain as IGPDomain;
            gpParameterEdit.Name = "in_input_file_format";
            gpParameterEdit.DisplayName = "Input File Format";
            gpParameterEdit.DataType = gpDataType;
            gpParameterEdit.Value = gpValue;
            gpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;

            gpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
            // Disabled, so the user sees the fixed default but cannot edit it, while the domain
            // still limits the accepted values.
            gpParameterEdit.Enabled = false;
            gpParameterEdit.Domain = gpDomain;
            return gpParameterEdit;
        }

        /// <summary>
        /// Get GP coded value domain.
        /// </summary>
        /// <returns>IGPCodedValueDomain.</returns>
        private static IGPCodedValueDomain GetGPCodedValueDomain()
        {
            IGPCodedValueDomain gpCodedValueDomain = new GPCodedValueDomainClass();
            
            
            // Code and display name are the same string, and each code added here widens both the
            // parameter choices and what ValidateFileFormat accepts.
            gpCodedValueDomain.AddStringCode("SID", "SID");
            return gpCodedValueDomain;
        }

        /// <summary>
        /// Set GP parameter index.
        /// </summary>
        /// <param name="index">Index.</param>
        static public void SetGPParameterIndex(int index)
        {
            _parameterIndex = index;
        }

        /// <summary>
        /// File format.
        /// </summary>
        public string FileFormat
        {
            get { return _fileFormat; }
        }

        /// <summary>
        /// Get file format.
        /// </summary>
        /// <param name="gpValue">GP value.</param>
        /// <returns>File format.</returns>
        private string GetFileFormat(IGPValue gpValue)
        {
            string fileFormat;
            // Relies on the parameter holding a string value, which the string data type set in
            // GetGPParameterEdit supplies.
            IGPString gpString = gpValue as IGPString;
            fileFormat = gpString.Value;
            return fileFormat;
        }

        /// <summary>
        /// Validate file format.
        /// </summary>
        /// <param name="fileFormat">File format.</param>
        private void ValidateFileFormat(string fileFormat)
        {
            IGPCodedValueDomain gpCodedValueDomain = GetGPCodedValueDomain();
            IGPString gpString = new GPStringClass();
            gpString.Value = fileFormat;
            IGPValue gpValue = gpString as IGPValue;
            // FindName returns the name of the matching code, or null when none matches; for
            // example "SID" yields "SID", while "LAS" yields null and is rejected.
            string description = gpCodedValueDomain.FindName(gpValue);

            if (description == null)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File Format. " +
                    "Input File Format Does Not Fall Within Domain Of Valid Values." + ObjectToString.GetNewline() +
                    "fileFormat: " + ObjectToString.GetToString(fileFormat));
            }
        }
    }
}
