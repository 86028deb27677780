namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for retrieving a spatial reference and whether it is unknown.
    /// </summary>
    public interface ISpatialReference
    {
        /// <summary>
        /// True when no coordinate system is defined; SpatialReference can then still hold an
        /// unknown-system object.
        /// </summary>
        bool IsUnknown { get; }

        ESRI.ArcGIS.Geometry.ISpatialReference SpatialReference { get; }
    }
}
