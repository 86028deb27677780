namespace MG4ArcGIS
{   
    /// <summary>
    /// Defines how to access the contents of an ordered array of FileInfo objects.
    /// </summary>
    public interface IInputFileArray
    {
        /// <summary>
        /// Retrieves the number of FileInfo objects in the array.
        /// </summary>
        int Length { get; }

        /// <summary>
        /// Retrieves the specified FileInfo object of the array.
        /// </summary>
        /// <param name="i">The index of the desired FileInfo object in the array.</param>
        /// <returns>The desired FileInfo object.</returns>
        System.IO.FileInfo this[int i] { get; }

    }
}
