/*
 * Wraps one entry of an input file array, taking its zero-based index, file name and full path. It
 * throws a GPException when the name is null, empty or whitespace, or when the path is invalid or
 * missing. All checks run in the constructor, so an instance always has a non-blank name and a
 * path that existed when it was made. The processing loop builds one instance per file.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;

namespace MG4ArcGIS
{
     /* Provides access to an input file */
    public class InputFile : IInputFile
    {
        private int _index;
        private string _name;
        private string _path;

        public InputFile(IInputFileArray inputFileArray, int index)
        {
            // Index
            _index = index;

            // An out-of-range index throws from the array indexer before any validation runs.
            FileInfo fileInfo = GetFileInfo(inputFileArray, _index);

            // Name
            string name = GetName(fileInfo);
            // The name is checked before the path, so a blank name is reported even if the path is
            // also bad.
            ValidateName(name);
            _name = name;

            // Path
            string path = GetPath(fileInfo);
            ValidatePath(path);
            _path = path;
        }

        /** Public Properties */

        public int Index
        {
            get
            {
                return _index;
            }
        }

        private FileInfo GetFileInfo(IInputFileArray inputFileArray, int index)
        {
            return inputFileArray[index];
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }
        
        private string GetName(FileInfo fileInfo)
        {
            return fileInfo.Name;
        }
        
        private void ValidateName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. Name Is Null Or Empty.");
            }

            // Catches names made only of whitespace, such as "   ", which pass the IsNullOrEmpty
            // check.
            if (IsBlank(name))
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. Name Is Blank." + ObjectToString.GetNewline() +
                    "name: " + ObjectToString.GetToString(name));
            }
        }

        private bool IsBlank(string text)
        {
            bool blank;

            // The pattern is anchored at both ends, so a match means the whole string is
            // whitespace.
            Regex regex = new Regex("^\\s*$");

            blank = regex.IsMatch(text);

            return blank;
        }

        public string Path
        {
            get
            {
                return _path;
            }
        }

        private string GetPath(FileInfo fileInfo)
        {
            // FullName is the absolute path, not the bare name.
            return fileInfo.FullName;
        }

        private void ValidatePath(string path)
        {
            FileInfo fileInfo;

            // Rebuilding a FileInfo from the path turns each constructor failure into a
            // GPException with its own message.
            try
            {
                fileInfo = new FileInfo(path);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. Unauthorized To Access Path." + ObjectToString.GetNewline() +
                    "path: " + ObjectToString.GetToString(path),
                    e);
            }
            catch (System.Security.SecurityException e)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. Insufficient Security Privileges To Access Path." + ObjectToString.GetNewline() +
                    "path: " + ObjectToString.GetToString(path),
                    e);
            }
            catch (ArgumentNullException e)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. Path Is Null.",
                    e);
            }
            catch (PathTooLongException e)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. Path Exceeds Maximum Allowable Length." + ObjectToString.GetNewline() +
                    "path: " + ObjectToString.GetToString(path),
                    e);
            }
            catch (NotSupportedException e)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. Path Not Supported." + ObjectToString.GetNewline() +
                    "path: " + ObjectToString.GetToString(path),
                    e);
            }
            catch (ArgumentException e)
            {
                // ArgumentNullException derives from ArgumentException, so it has to be caught
                // above this handler. This handler takes the remaining argument errors, such as
                // invalid path characters.
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. Invalid Path." + ObjectToString.GetNewline() +
                    "path: " + ObjectToString.GetToString(path),
                    e);
            }

            // Exists is false for a missing file and also for a path that names a directory.
            if (!fileInfo.Exists)
            {
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File. Path Does Not Exist." + ObjectToString.GetNewline() +
                    "path: " + ObjectToString.GetToString(path));
            }
        }
    }
}
