using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using System.Runtime.InteropServices;

namespace MG4ArcGIS
{
    /// <summary>
    /// GP LiDAR2MultiPoint Installer.
    /// </summary>
    [RunInstaller(true)]
    public class GPLidar2MultiPointInstaller : Installer
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes an instance of the GPLidar2MultiPointInstaller class.
        /// </summary>
        public GPLidar2MultiPointInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On installation.
        /// </summary>
        /// <param name="stateSaver">State saver.</param>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            // The base installer runs first, so COM registration happens only after the standard
            // install steps have succeeded.
            base.Install(stateSaver);
            RegistrationServices registrationServices = new RegistrationServices();
            // SetCodeBase records the assembly's file location in the registration, so COM clients
            // can load it from the install folder rather than from the global assembly cache.
            registrationServices.RegisterAssembly(this.GetType().Assembly, AssemblyRegistrationFlags.SetCodeBase);
        }

        /// <summary>
        /// On uninstallation.
        /// </summary>
        /// <param name="savedState">Saved state.</param>
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            // The base uninstall runs before the COM entries are removed, mirroring the order used
            // by Install.
            base.Uninstall(savedState);
            RegistrationServices registrationServices = new RegistrationServices();
            registrationServices.UnregisterAssembly(this.GetType().Assembly);
        }

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Whether to Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose, not during finalization, when
            // managed members may already be gone.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the components.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
