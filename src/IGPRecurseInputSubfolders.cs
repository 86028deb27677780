using System;

namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for determining whether the input to a Geoprocessor (GP) Tool is to be recursed on subfolders.
    /// </summary>
    public interface IGPRecurseInputSubfolders
    {
        /// <summary>
        /// Retrieves a Boolean indicating whether the input to a Geoprocessor (GP) Tool is to be recursed on subfolders.
        /// </summary>
        bool RecurseSubfolders
        {
            // When true, files in nested folders under the input folder are processed as well as
            // those directly in it.
            get;
        }
    }

    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's input folder string value.
    /// </summary>
    public interface IGPInputFolder
    {
        /// <summary>
        /// Retrieves the input folder string value.
        /// </summary>
        string Folder
        {
            // Path of the folder that input files are searched in, used together with the file
            // suffix to select files.
            get;
        }
    }

    /// <summary>
    /// Defines methods for retrieving a Geoprocessor (GP) Tool's input file suffix.
    /// </summary>
    public interface IGPInputFileSuffix
    {
        /// <summary>
        /// Retrieves the input file suffix.
        /// </summary>
        string FileSuffix { get; }
    }
}
