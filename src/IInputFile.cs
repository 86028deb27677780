using System;

namespace MG4ArcGIS 
{
    /// <summary> 
    /// Defines about a file on disk index of that file in its containing array.
    /// </summary> 
    public interface IInputFile
    {
            /// <summary> 
            /// Retrieves the file name (without path information).
            /// </summary> 
            string Name { get; }

            /// <summary> 
            /// Retrieves the full path to the file, including the file name.
            /// </summary> 
            string Path { get; }

            /// <summary> 
            /// Retrieves the index value (or position) of the file within an ordered array of files. 
            /// </summary> 
            int Index { get; }
    }
}
