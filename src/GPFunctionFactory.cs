/*
 * Exposes this assembly's two geoprocessing tools to ArcGIS through a COM-visible function
 * factory. The framework lists the tools through GetFunctionNames, which builds one name object
 * per index through CreateGPFunctionNames. It later asks GetFunction for a tool object, passing
 * the Name string stored in that name object. GetFunction, GetFunctionName and the two name
 * builders must therefore use the same two name strings, and any other name or index ends in a
 * fatal GPException.
 */
using System;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using Microsoft.Win32;
using LizardTech.LidarSDK;
using System.Runtime.InteropServices;



namespace MG4ArcGIS
{
    /// <summary>
    /// GP Function Factory.
    /// </summary>
    [ComVisible(true)]
    [Guid("4C3F15A2-B127-4cf4-8695-5528E8B98222")]
    public class GPFunctionFactory : IGPFunctionFactory
    {
        #region Private Constants
        /// <summary>
        /// Factory name and alias are fixed per instance and are returned unchanged by Name and
        /// Alias, while each tool's own category and display text live in its name object.
        /// </summary>
        private string _name = "LizardTech ArcGIS Tools";
        private string _alias = "MrSIDTools";

        #endregion

        #region COM Registration Functions
        /// <summary>
        /// Registers the GP Function Factory.
        /// </summary>
        /// <param name="regKey"></param>
        [System.Runtime.InteropServices.ComRegisterFunction]
        static private void Reg(string regKey)
        {
            // Maintain the static reference to the GP Function Factories category.
            ESRI.ArcGIS.ADF.CATIDs.GPFunctionFactories.Register(regKey);
        }

        /// <summary>
        /// Unregisters the GP Function Factory.
        /// </summary>
        /// <param name="regKey"></param>
        [ComUnregisterFunction()]
        static private void Unreg(string regKey)
        {
            // Unregister from GP Function Factories category.
            ESRI.ArcGIS.ADF.CATIDs.GPFunctionFactories.Unregister(regKey);
        }
        #endregion

        /// <summary>
        /// Returns help file.
        /// </summary>
        /// <returns>String</returns>
        static public String GetHelpFile()
        {
            // Stays null when the registry key or value is missing, so callers get null rather
            // than an exception.
            string helpFile = null;
            RegistryKey hklm = Registry.LocalMachine;
            RegistryKey adkKey = null;

            // OpenSubKey opens the key read-only under the local machine hive and returns null
            // when the key does not exist, which skips the read below.
            adkKey = hklm.OpenSubKey("Software\\LizardTech\\MrSID Plug-in for ArcGIS 3D Analyst for Win32");
            if (adkKey != null)
            {
                // The 'as' cast yields null when the value is absent or is stored as a non-string
                // type.
                helpFile = adkKey.GetValue("HelpFilePath") as String;
                adkKey.Close();
            }
            return helpFile;
        }

        #region Overriden Class Methods

        /// <summary>
        /// Name.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Alias.
        /// </summary>
        public string Alias
        {
            get { return _alias; }
        }

        /// <summary>
        /// CLSID.
        /// </summary>
        public UID CLSID
        {
            get
            {
                UID uid = new UIDClass();
                // The "B" format wraps the GUID from the class attribute in braces, so the
                // framework can locate this factory by its COM class id.
                uid.Value = GetType().GUID.ToString("B");
                return uid;
            }
        }

        /// <summary>
        /// Get function.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <returns>IGPFunction.</returns>
        public IGPFunction GetFunction(string name)
        {
            IGPFunction gpFunction;

            // Each case string has to equal the Name set in the matching name builder, because the
            // framework passes that value back here.
            switch (name)
            {
                case "MrSIDPointFileInfo":
                    gpFunction = new GPPointFileInfoFunction();
                    break;
                case "MrSIDImport":
                    gpFunction = new ImportMG4Function();
                    break;
                // An unknown name raises a fatal error rather than returning null, so a mismatch
                // between the name builders and this switch shows up as a message, not a null
                // tool.
                default:
                    throw new GPException(
                        GPExceptionSeverity.Fatal,
                        "Invalid Point File Info Function Factory. Unable To Get Function. Unhandled Case." + ObjectToString.GetNewline() +
                        "name: " + ObjectToString.GetToString(name));
            }

            return gpFunction;
        }

        /// <summary>
        /// Get function name.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <returns>IGPName.</returns>
        public IGPName GetFunctionName(string name)
        {
            IGPName gpName;

            // Maps a tool name to the same index that GetFunctionNames uses, so both paths return
            // name objects configured the same way.
            switch (name)
            {
                case "MrSIDPointFileInfo":
                    gpName = (IGPName)CreateGPFunctionNames(0);
                    break;
                case "MrSIDImport":
                    gpName = (IGPName)CreateGPFunctionNames(1);
                    break;
                default:
                    throw new GPException(
                        GPExceptionSeverity.Fatal,
                        "Invalid Point File Info Function Factory. Unable To Get Function Name. Unhandled Case." + ObjectToString.GetNewline() +
                        "name: " + ObjectToString.GetToString(name));
            }

            return gpName;
        }

        /// <summary>
        /// Get function names.
        /// </summary>
        /// <returns>IEnumGPName</returns>
        public IEnumGPName GetFunctionNames()
        {
            // EnumGPNameClass is filled through its IArray interface, and the order of the Add
            // calls sets the enumeration order, with index 0 first.
            IEnumGPName enumGPName = new EnumGPNameClass();
            IArray arrayGPName = enumGPName as IArray;
            arrayGPName.Add(CreateGPFunctionNames(0));
            arrayGPName.Add(CreateGPFunctionNames(1));
            

            return enumGPName;
        }

        /// <summary>
        /// Create GP Function Names.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>IGPFunctionName.</returns>
        private IGPFunctionName CreateGPFunctionNames(long index)
        {
            IGPFunctionName gpFunctionName;

            // Only indices 0 and 1 exist and any other value throws, so this index space must stay
            // in step with GetFunctionNames and GetFunctionName.
            switch (index)
            {
                case 0:
                    gpFunctionName = GetPointFileInfoGPFunctionName();
                    break;
                case 1:
                    gpFunctionName = GetImportMG4GPFunctionName();
                    break;
                default:
                    throw new GPException(
                        GPExceptionSeverity.Fatal,
                        "Invalid Point File Info Function Factory. Unable To Create GP Function Names. Unhandled Case." +
                        ObjectToString.GetNewline() +
                        "index: " + ObjectToString.GetToString(index));
            }

            return gpFunctionName;
        }

        /// <summary>
        /// Get GP Function Name for Point File Info Function.
        /// </summary>
        /// <returns>IGPFunctionName.</returns>
        private IGPFunctionName GetPointFileInfoGPFunctionName()
        {
            IGPFunctionName gpFunctionName = new GPFunctionNameClass();
            IGPName gpName = (IGPName)gpFunctionName;
            gpName.Category = "MrSID Support";
            gpName.Description = "This tool generates a 2D or 3D output feature class containing statistical information about input XYZ, LAS, GENERATE or MrSID data to be used in the Terrain build process.";
            gpName.DisplayName = "MrSID Point File Information";
            gpName.Name = "MrSIDPointFileInfo";
            // Links the name back to this factory, so the framework can call GetFunction here with
            // the Name set above.
            gpName.Factory = this;

            return gpFunctionName;
        }

        private IGPFunctionName GetImportMG4GPFunctionName()
        {
            IGPFunctionName gpFunctionName = new GPFunctionNameClass();
            IGPName gpName = (IGPName)gpFunctionName;
            gpName.Category = "MrSID Support";
            gpName.Description = "This tool imports MrSID LiDAR files into a Multipoint Feature class.";
            gpName.DisplayName = "MrSID to Multipoint";
            // Must match the second case string in both GetFunction and GetFunctionName, or the
            // tool cannot be resolved from its name.
            gpName.Name = "MrSIDImport";
            gpName.Factory = this;

            return gpFunctionName;
        }

        /// <summary>
        /// Get function environments.
        /// </summary>
        /// <returns>IEnumGPEnvironment.</returns>
        public IEnumGPEnvironment GetFunctionEnvironments()
        {
            // Returns null, so the factory adds no environment settings of its own.
            return null;
        }

        #endregion
    }
}
