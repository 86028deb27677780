namespace MG4ArcGIS
{
    /// <summary>
    /// Severity of a Geoprocessor (GP) exception.
    /// </summary>
    public enum GPExceptionSeverity
    {
        /// <summary>
        /// Values rise with severity, so they can be compared by order.
        /// </summary>
        Info = -1,
        Warn = 0,
        Error = 1,
        Fatal = 2,
    }
}
