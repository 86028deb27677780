/*
 * Builds the non-empty list of files a run processes. The list comes either from searching a
 * folder with a suffix pattern, optionally through all subfolders, or from an explicit list of
 * file names. Both constructors end in ValidateFileInfoArray, so Length is always at least 1.
 * Folder errors from DirectoryInfo and GetFiles are turned into GPExceptions that carry the
 * offending values, and InputFile reads the array by index.
 */
using System.IO;

namespace MG4ArcGIS
{
    /* Provides input file array access */
    public class InputFileArray : IInputFileArray
    {
        private FileInfo[] _fileInfoArray;

        public InputFileArray(IGPInputFolder gpInputFolder, IGPInputFileSuffix gpInputFileSuffix, IGPRecurseInputSubfolders gpRecurseInputSubfolders)
        {
            FileInfo[] fileInfoArray = GetFileInfoArray(gpInputFolder, gpInputFileSuffix, gpRecurseInputSubfolders);
            ValidateFileInfoArray(fileInfoArray);
            _fileInfoArray = fileInfoArray;
        }

        public InputFileArray(GPInputFiles gpInputFiles)
        {
            // The array is sized from Count and filled from FileNames in the same order, so index
            // i here matches file i in the parameter.
            FileInfo[] fileInfoArray = new FileInfo[gpInputFiles.Count];

            for (int i = 0; i < gpInputFiles.Count; i++) {
                fileInfoArray[i] = new FileInfo(gpInputFiles.FileNames[i]);
            }

            ValidateFileInfoArray(fileInfoArray);
            _fileInfoArray = fileInfoArray;
        }

        /** Public Properties */

        public int Length
        {
            get
            {
                return _fileInfoArray.Length;
            }
        }

        public FileInfo this[int i]
        {
            get
            {
                return _fileInfoArray[i];
            }
        }

        /* Private Methods */

        private FileInfo[] GetFileInfoArray(IGPInputFolder gpInputFolder, IGPInputFileSuffix gpInputFileSuffix, IGPRecurseInputSubfolders gpRecurseInputSubfolders)
        {
            FileInfo[] fileInfoArray;

            // Build input file search pattern
            string inputFileSearchPattern = GetSearchPattern(gpInputFileSuffix);
            SearchOption searchOption = GetSearchOption(gpRecurseInputSubfolders);

            DirectoryInfo directoryInfo;

            // Each DirectoryInfo constructor failure maps to its own GPException.
            // ArgumentNullException is caught before ArgumentException because it derives from it.
            try
            {
                directoryInfo = new DirectoryInfo(gpInputFolder.Folder);
            }
            catch (PathTooLongException e)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input Folder. Path To Input Folder Exceeds Maximum Allowable Length." + ObjectToString.GetNewline() +
                    "gpInputFolder: " + ObjectToString.GetToString(gpInputFolder),
                    e);
            }
            catch (System.ArgumentNullException e)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input Folder. Input Folder Is Null.",
                    e);
            }
            catch (System.ArgumentException e)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input Folder. Input Folder Is Invalid." + ObjectToString.GetNewline() +
                    "gpInputFolder: " + ObjectToString.GetToString(gpInputFolder),
                    e);
            }
            catch (System.Security.SecurityException e)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input Folder. Insufficient Security Privileges To Access Input Folder." + ObjectToString.GetNewline() +
                    "gpInputFolder: " + ObjectToString.GetToString(gpInputFolder),
                    e);
            }

            try
            {
                // Only a missing folder, reported by GetFiles as DirectoryNotFoundException, is
                // translated here.
                fileInfoArray = directoryInfo.GetFiles(inputFileSearchPattern, searchOption);
            }
            catch (DirectoryNotFoundException e)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input Folder. Directory Not Found." + ObjectToString.GetNewline() +
                    "gpInputFolder: " + ObjectToString.GetToString(gpInputFolder) + 
                    "inputFileSearchPattern: " + ObjectToString.GetToString(inputFileSearchPattern)	+ 
                    "searchOption: " + ObjectToString.GetToString(searchOption), e);
            }

            return fileInfoArray;
        }

        private string GetSearchPattern(IGPInputFileSuffix gpInputFileSuffix)
        {
            // A suffix of "sid" gives the pattern "*.sid", and a null suffix gives "*.*".
            string searchPattern = "*.";

            switch (gpInputFileSuffix.FileSuffix)
            {
                case null:
                    searchPattern += "*";
                    break;
                default:
                    searchPattern += gpInputFileSuffix.FileSuffix;
                    break;
            }

            return searchPattern;
        }

        private SearchOption GetSearchOption(IGPRecurseInputSubfolders recurseInputSubFolders)
        {
            // True selects AllDirectories, which searches every nested subfolder; false searches
            // only the folder itself.
            if (!recurseInputSubFolders.RecurseSubfolders) {
                return SearchOption.TopDirectoryOnly;
            } else {
                return SearchOption.AllDirectories;
            }
        }

        private void ValidateFileInfoArray(FileInfo[] fileInfoArray)
        {
            // When no files are found or listed, the run ends with an error here rather than
            // producing an empty output.
            if (fileInfoArray.Length < 1) {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input Folder. No Files Matching Search Criteria Found.");
            }
        }
    }
}
