using System;
using System.Linq;

namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for accessing and modifying features in a written cursor.
    /// </summary>
    /// <remarks>
    /// <para>The IOutputFeatureCursor interface is derived from the IDisposable interface to ensure proper cleanup of a cursor before its destruction.</para>
    /// <para>IMPORTANT NOTE: You must call IDispose after you finish using an OutputFeatureCursor to clean up any resources.</para>
    /// </remarks>
    public interface IOutputFeatureCursor : IDisposable
    {
        /// <summary>
        /// Write any cached data to disk.
        /// </summary>
        void Flush();

        /// <summary>
        /// Inserts a feature into the feature cursor.
        /// </summary>
        /// <param name="outputFeatureBuffer">The feature to insert.</param>
        void InsertFeatureBuffer(IOutputFeatureBuffer outputFeatureBuffer);
    }
}
