/*
 * Reads an optional file-suffix parameter and turns it into an extension without a leading dot,
 * using "*" when nothing usable was entered. The constructor reads the value at the statically
 * stored parameter index and normalises it in GetFileSuffix. It then rejects characters that
 * cannot appear in a file name, except the wildcards * and ?. GetGPParameterEdit supplies the
 * matching parameter definition, whose default is an empty string.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGIS
{
    /// <summary>
    /// GP input file suffix.
    /// </summary>
    public class GPInputFileSuffix : IGPInputFileSuffix
    {
        /// <summary>
        /// Parameter index.
        /// </summary>
        private static int _parameterIndex;

        /// <summary>
        /// File suffix.
        /// </summary>
        private string _fileSuffix;

        /// <summary>
        /// Initializes an instance of the GPInputFileSuffix class.
        /// </summary>
        /// <param name="parameterValueArray">Parameter value array.</param>
        public GPInputFileSuffix(IParameterValueArray parameterValueArray)
        {
            // Uses the index stored by SetGPParameterIndex, which all instances share and which is
            // 0 until set.
            IGPValue gpValue = parameterValueArray.GetGPValue(_parameterIndex);
            string fileSuffix = GetFileSuffix(gpValue);
            // Validation runs on the normalised suffix, so the "*" fallback passes because * is
            // removed from the invalid set.
            ValidateFileSuffix(fileSuffix);
            _fileSuffix = fileSuffix;
        }

        /// <summary>
        /// Get GP parameter edit.
        /// </summary>
        /// <returns>IGPParameterEdit.</returns>
        static public IGPParameterEdit GetGPParameterEdit()
        {
            IGPParameterEdit gpParameterEdit = new GPParameterClass();
            IGPDataType gpDataType = new GPStringTypeClass();
            IGPValue gpValue = new GPStringClass();
            gpParameterEdit.Name = "in_input_file_suffix";
            gpParameterEdit.DisplayName = "Input File Suffix";
            gpParameterEdit.DataType = gpDataType;
            gpParameterEdit.Value = gpValue;
            gpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
            gpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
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
        /// File suffix.
        /// </summary>
        public string FileSuffix
        {
            get { return _fileSuffix; }
        }

        /// <summary>
        /// Get file suffix.
        /// </summary>
        /// <param name="gpValue"></param>
        /// <returns>File suffix.</returns>
        private string GetFileSuffix(IGPValue gpValue)
        {
            string fileSuffix;
            IGPString gpString = gpValue as IGPString;
            fileSuffix = gpString.Value;

            // Null, empty and whitespace-only input all become "*". IsNullOrEmpty runs first so
            // the regex never sees null; for example "  " matches the blank pattern and yields
            // "*".
            if (String.IsNullOrEmpty(fileSuffix) || IsBlank(fileSuffix))
            {
                fileSuffix = "*";
            }
            else
            {
                // Only one leading dot is stripped and nothing is trimmed: ".las" becomes "las",
                // "..las" becomes ".las", and " .las" stays unchanged.
                if (fileSuffix.StartsWith("."))
                {
                    fileSuffix = fileSuffix.Remove(0, 1);
                }
            }

            return fileSuffix;
        }

        /// <summary>
        /// Checks to see if a text is blank.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <returns>Whether text is blank.</returns>
        private bool IsBlank(String text)
        {
            bool isBlank;
            // Anchored at both ends with zero or more whitespace characters, so any run of spaces
            // or tabs, and the empty string, counts as blank.
            Regex blankRegex = new Regex("^\\s*$");
            isBlank = blankRegex.IsMatch(text);
            return isBlank;
        }

        /// <summary>
        /// Validate file suffix.
        /// </summary>
        /// <param name="fileSuffix">File suffix.</param>
        private void ValidateFileSuffix(string fileSuffix)
        {
            Char[] invalidFileSuffixCharacters = GetInvalidFileSuffixCharacters();
            // Returns the first offending position, or -1 when every character is allowed, so only
            // the first bad character is reported.
            int characterIndex = fileSuffix.IndexOfAny(invalidFileSuffixCharacters);

            if (characterIndex >= 0)
            {
                char invalidFileSuffixCharacter = fileSuffix[characterIndex];
                throw new GPException(
                    GPExceptionSeverity.Error,
                    "Invalid Input File Suffix. " +
                    "Input File Suffix Contains One Or More Invalid File Suffix Characters." + ObjectToString.GetNewline() +
                    "fileSuffix: " + ObjectToString.GetToString(fileSuffix) +
                    "invalidFileSuffixCharacter: " + ObjectToString.GetToString(invalidFileSuffixCharacter));
            }
        }

        /// <summary>
        /// Gets invalid file suffix characters.
        /// </summary>
        /// <returns>Invalid file suffix characters.</returns>
        private char[] GetInvalidFileSuffixCharacters()
        {
            char[] invalidFileSuffixCharacters;
            // Removes * and ? from the invalid list, so wildcard suffixes such as "la?" are
            // accepted.
            Regex invalidFileSuffixRegex = new Regex("[*?]");

            // The platform's invalid file-name characters include path separators and control
            // characters, so a suffix such as "a/b" is rejected.
            string invalidFileSuffixFileNameChars = new string(Path.GetInvalidFileNameChars());
            invalidFileSuffixFileNameChars = invalidFileSuffixRegex.Replace(
                invalidFileSuffixFileNameChars, "");
            invalidFileSuffixCharacters = invalidFileSuffixFileNameChars.ToCharArray();
            return invalidFileSuffixCharacters;
        }
    }
}
