namespace MG4ArcGIS
{
    /// <summary>
    /// Defines methods for cancelling a running operation.
    /// </summary>
    internal interface ITrackCancel
    {
        void Cancel();
        /// <summary>
        /// Long operations should poll this and stop once it is true.
        /// </summary>
        bool IsCancelPressed { get; }
    }
}
