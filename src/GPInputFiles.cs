/*
 * Defines the required multi-value parameter that lists the input files and turns its value into
 * an array of file paths. The constructor reads the value at the statically stored parameter index
 * and converts each member to text in GetFileNames. ValidateFileNames then confirms that each path
 * exists. GetFileNames sets Count as a side effect and ValidateFileNames uses it as its loop
 * bound, so the two calls must run in that order. Each failure is raised as an Error-severity
 * GPException, wrapping the underlying exception where there is one.
 */
using System;
using System.IO;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGIS
{
    /// <summary>
    /// GP input files.
    /// </summary>
    public class GPInputFiles
    {
        /// <summary>
        /// Parameter index.
        /// </summary>
        private static int _parameterIndex;

        /// <summary>
        /// Filenames.
        /// </summary>
        private String[] _filenames;

        /// <summary>
        /// Initializes an instance of the GPInputFiles class.
        /// </summary>
        /// <param name="parameterValueArray">Parameter value array.</param>
        public GPInputFiles(IParameterValueArray parameterValueArray)
        {
            // The index is 0 until SetGPParameterIndex is called, and all instances share it.
            IGPValue gpValue = parameterValueArray.GetGPValue(_parameterIndex);
            String[] Filenames = GetFileNames(gpValue);
            ValidateFileNames(Filenames);
            // Assigned only after validation, so a constructed instance holds only paths that
            // existed when they were checked.
            _filenames = Filenames;
        }

        /// <summary>
        /// Get GP parameter edit.
        /// </summary>
        /// <returns>IGPParameterEdit.</returns>
        static public IGPParameterEdit GetGPParameterEdit() // sets the input parameters for the GP Tool
        {

            IGPParameterEdit gpParameterEdit = new GPParameterClass();

            IGPMultiValueType gpMultiValueType = new GPMultiValueTypeClass();
            IGPMultiValue gpMultiValue = new GPMultiValueClass();

            // Both the type and the value declare file members, so each entry the user adds is a
            // file data element.
            gpMultiValueType.MemberDataType = new DEFileTypeClass();
            gpMultiValue.MemberDataType = new DEFileTypeClass();

            IGPDataType gpDataType = (IGPDataType)gpMultiValueType;
            IGPValue gpValue = (IGPValue)gpMultiValue;


            gpParameterEdit.Name = "in_input_files";
            gpParameterEdit.DisplayName = "Input MrSID Files";
            gpParameterEdit.DataType = gpDataType;
            gpParameterEdit.Value = gpValue;
            gpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
            // Required, unlike the format, suffix and coordinate system parameters, which are
            // optional.
            gpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
            return gpParameterEdit;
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
        /// File names.
        /// </summary>
        public String[] FileNames
        {
            get { return _filenames; }
        }

        /// <summary>
        /// Count.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// Get file names.
        /// </summary>
        /// <param name="gpValue">GP value.</param>
        /// <returns>File names.</returns>
        private string[] GetFileNames(IGPValue gpValue)
        {
            // The array is sized to the member count up front, and Count serves as the loop index,
            // so after the loop it equals the number of names stored.
            IGPMultiValue inputFiles = gpValue as IGPMultiValue;
            string[] fileNames = new string[inputFiles.Count];
            Count = 0;
            while (Count < (inputFiles.Count))
            {
                IGPValue fileValue = inputFiles.get_Value(Count);

                // Each member must report the DEFile data type name, and the first member that
                // does not aborts the whole read with an Error.
                if (fileValue.DataType.Name == "DEFile")
                {
                    // GetAsText gives the member's path as text, which ValidateFileNames then
                    // checks on disk.
                    fileNames[Count] = fileValue.GetAsText();
                }
                else
                {
                    throw new GPException(
                        GPExceptionSeverity.Error,
                        "Invalid Input File. "
                        + ObjectToString.GetNewline() +
                        "file: " + ObjectToString.GetToString(fileValue));
                }

                Count++;
            }

            return fileNames;
        }
        
        /// <summary>
        /// Validate file names.
        /// </summary>
        /// <param name="files">Files.</param>
        private void ValidateFileNames(String[] files)
        {
            FileInfo file;
            // Holds the path being checked, so each catch block can name the file that failed.
            string fileInfo = string.Empty;
            try
            {
                // The loop is bounded by Count from GetFileNames, not files.Length; the two are
                // equal when the constructor calls the methods in order.
                for (int index = 0; index < Count; index++)
                {
                    fileInfo = files[index];
                    file = new FileInfo(files[index]);
                    // A missing file throws at once, so later files are not checked. GPException
                    // is none of the caught types, so it passes straight out of this method.
                    if (file.Exists == false)
                    {
                        throw new GPException(
                            GPExceptionSeverity.Error,
                            "Invalid Input File. " +
                            "Input File Does Not Exist." + ObjectToString.GetNewline() +
                            "file: " + ObjectToString.GetToString(fileInfo));
                    }
                }
            }
            catch (PathTooLongException exception)
            {
                // The PathTooLongException from FileInfo is rewrapped with the failing path, and
                // the original is kept as the inner exception.
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. " +
                    "Path To Input File Exceeds Maximum Allowable Length." + ObjectToString.GetNewline() +
                    "file: " + ObjectToString.GetToString(fileInfo), exception);
            }
            catch (ArgumentNullException exception)
            {
                // ArgumentNullException derives from ArgumentException, so its catch has to come
                // first to produce this separate message.
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. " + "Input File Is Null.", exception);
            }
            catch (ArgumentException exception)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. " + "Input File Is Invalid." + ObjectToString.GetNewline() +
                    "file: " + ObjectToString.GetToString(fileInfo), exception);
            }
            catch (System.Security.SecurityException exception)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. " + "Insufficient Security " +
                    "Privileges To Access Input File." + ObjectToString.GetNewline() +
                    "file: " + ObjectToString.GetToString(fileInfo), exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. " + "Access Denied to Input File." + ObjectToString.GetNewline() +
                    "file: " + ObjectToString.GetToString(fileInfo), exception);
            }
            catch (NotSupportedException exception)
            {
                // FileInfo raises NotSupportedException when a colon appears inside the path other
                // than after a drive letter, for example "C:\a:b".
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. " + "Contains a ':' in the middle of the string." + ObjectToString.GetNewline() +
                    "file: " + ObjectToString.GetToString(fileInfo), exception);
            }
        }
    }
}
