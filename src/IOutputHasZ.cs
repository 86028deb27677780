using System;

namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for determining whether a Geoprocessor (GP) tool's output has Z information.
    /// </summary>
    public interface IOutputHasZ
    {
        /// <summary>
        /// Retrieves a Boolean indicating whether the Geoprocessor (GP) tool's output has Z information.
        /// </summary>
        bool HasZ { get; }
    }
}
