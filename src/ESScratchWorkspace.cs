using ESRI.ArcGIS.Geodatabase;

namespace MG4ArcGIS
{
    /// <summary>
    /// ESScratchWorkspace.
    /// </summary>
    public class ESScratchWorkspace : IESScratchWorkspace
    {
        /// <summary>
        /// Environment name.
        /// </summary>
        private const string _EnvironmentName = "scratchWorkspace";

        /// <summary>
        /// Path.
        /// </summary>
        private string _path;

        /// <summary>
        /// Initializes an instance of the ESScratchWorkspace class.
        /// </summary>
        /// <param name="gpEnvironmentManager">GP environment manager.</param>
        public ESScratchWorkspace(IGPEnvironmentManager gpEnvironmentManager)
        {
            // The scratch workspace is resolved to a path once, at construction.
            IGPValue gpValue = gpEnvironmentManager.GetGPValue(_EnvironmentName);
            _path = GetPath(gpValue);
        }

        /// <summary>
        /// Path.
        /// </summary>
        public string Path
        {
            get { return _path; }
        }

        /// <summary>
        /// Get path.
        /// </summary>
        /// <param name="gpValue">GP value.</param>
        /// <returns>Path.</returns>
        private string GetPath(IGPValue gpValue)
        {
            string path;
            // The value must be a workspace data element; the path is taken from its catalog path
            // through the data element interface.
            IDEWorkspace ideWorkspace = gpValue as IDEWorkspace;
            IDataElement dataElement = ideWorkspace as IDataElement;
            path = dataElement.CatalogPath;
            return path;
        }
    }
}
