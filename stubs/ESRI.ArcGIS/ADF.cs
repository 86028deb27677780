// Stand-in for the GIS host's object model, namespace ESRI.ArcGIS.ADF: the COM releaser and the
// component category registration. Not the host; see README.md.
using System;
using Microsoft.Win32;

namespace ESRI.ArcGIS.ADF
{
    /// <summary>Releases COM objects in the host; there is nothing to release here.</summary>
    public class ComReleaser : IDisposable
    {
        public void ManageLifetime(object o)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace ESRI.ArcGIS.ADF.CATIDs
{
    /// <summary>The component category of geoprocessing function factories.</summary>
    public static class GPFunctionFactories
    {
        private const string CategoryKey = "Implemented Categories\\{FD939A4A-955D-4094-B440-77083E410F41}";

        /// <summary>Adds the category key under the class key that regKey names, such as "HKEY_CLASSES_ROOT\CLSID\{guid}".</summary>
        public static void Register(string regKey)
        {
            Registry.ClassesRoot.CreateSubKey(ClassKey(regKey) + "\\" + CategoryKey).Close();
        }

        public static void Unregister(string regKey)
        {
            Registry.ClassesRoot.DeleteSubKey(ClassKey(regKey) + "\\" + CategoryKey, false);
        }

        private static string ClassKey(string regKey)
        {
            return regKey.Substring(regKey.IndexOf('\\') + 1).TrimEnd('\\');
        }
    }
}
