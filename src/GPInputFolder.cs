/*
 * Reads a required folder parameter from a geoprocessing tool's parameter array, turns it into a
 * catalog path and confirms that the path names an existing directory. Every failure is reported
 * as a GPException. The static GetGPParameterEdit builds the parameter definition, and
 * SetGPParameterIndex records where that parameter sits in the array. The constructor reads from
 * that stored position, so the index must be set before any instance is built. The checked path is
 * kept and exposed read-only through Folder.
 */
using System;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesFile;
using System.IO;

namespace MG4ArcGIS
{
    public class GPInputFolder
        :
        IGPInputFolder
    {
        // class variables
        private static int _parameterIndex;
        /// <summary>
        /// Assigned only after ValidateFolder succeeds, so an instance never holds a path that
        /// failed the checks.
        /// </summary>
        private string _folder;

        // constructors
        /// <exception cref="GPException"></exception>
        public GPInputFolder(IParameterValueArray parameterValueArray)
        {
            // The index is static and shared by every instance; if SetGPParameterIndex was never
            // called it is 0, the first entry in the array.
            IGPValue gpValue = parameterValueArray.GetGPValue(_parameterIndex);
            string folder = GetFolder(gpValue);
            // Validation runs before assignment, so a constructor that throws leaves no instance
            // at all.
            ValidateFolder(folder);
            _folder = folder;
        }

        // class methods
        public static IGPParameterEdit GetGPParameterEdit()
        {
            IGPParameterEdit gpParameterEdit = new GPParameterClass();
            IGPDataType dataType = new DEFolderTypeClass();
            IGPValue gpValue = new DEFolderClass();
            gpParameterEdit.Name = "in_input_folder"; // parameter, not constant
            gpParameterEdit.DisplayName = "Input Folder";
            gpParameterEdit.DataType = dataType;
            // The value starts as an empty folder element; the constructor later reads whatever
            // folder replaced it.
            gpParameterEdit.Value = gpValue;
            gpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
            gpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
            return gpParameterEdit;
        }

        public static void SetGPParameterIndex(int index)
        {
            _parameterIndex = index;
        }

        // properties
        public string Folder
        { get { return _folder; } }

        // methods
        private string GetFolder(IGPValue gpValue)
        {
            string folder;
            IDataElement dataElement;
            // The value is cast without a check; a value that is not a folder element leaves
            // dataElement null and the next line throws NullReferenceException.
            IDEFolder ideFolder = gpValue as IDEFolder;
            dataElement = ideFolder as IDataElement;
            // CatalogPath supplies the full path string that ValidateFolder then checks.
            folder = dataElement.CatalogPath;
            return folder;
        }

        /// <exception cref="GPException"></exception>
        private void ValidateFolder(string folder)
        {
            DirectoryInfo directoryInfo;
            try
            {
                directoryInfo = new DirectoryInfo(folder);
            }
            catch (PathTooLongException pathTooLongException)
            {
                throw new GPException(GPExceptionSeverity.Error, "Invalid Input Folder. Path To Input Folder Exceeds Maximum Allowable Length." +
                    ObjectToString.GetNewline() + "folder: " + ObjectToString.GetToString(folder), pathTooLongException);
            }
            catch (ArgumentNullException argumentNullException)
            {
                // ArgumentNullException derives from ArgumentException, so its catch must come
                // before the general one or it could never be reached; a null catalog path gets
                // this null-specific message.
                throw new GPException(GPExceptionSeverity.Error, "Invalid Input Folder. Input Folder Is Null.", argumentNullException);
            }
            catch (ArgumentException argumentException)
            {
                throw new GPException(GPExceptionSeverity.Error, "Invalid Input Folder. Input Folder Is Invalid." +
                    ObjectToString.GetNewline() + "folder: " + ObjectToString.GetToString(folder), argumentException);
            }
            catch (System.Security.SecurityException securityException)
            {
                throw new GPException(GPExceptionSeverity.Error, "Invalid Input Folder. Insufficient Security Privileges To Access Input Folder." +
                    ObjectToString.GetNewline() + "folder: " + ObjectToString.GetToString(folder), securityException);
            }
            // Building a DirectoryInfo does not touch the disk, so existence is checked
            // separately. Exists is false for a missing path and also for a path that names a file
            // rather than a directory.
            if (!directoryInfo.Exists)
            {
                throw new GPException(GPExceptionSeverity.Error, "Invalid Input Folder. Input Folder Does Not Exist." +
                    ObjectToString.GetNewline() + "folder: " + ObjectToString.GetToString(folder));
            }
        }
    }
}
