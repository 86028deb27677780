/*
 * Checks the geoprocessing function factory from the host's side: the tools it lists, with their
 * names, display names and categories, lookup by name, a failure on an unknown name, and its COM
 * registration hooks, which are found by reflection and called directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geoprocessing;
using Microsoft.Win32;
using Xunit;
using GPException = MG4ArcGIS.GPException;
using GPFunctionFactory = MG4ArcGIS.GPFunctionFactory;

namespace MG4ArcGISTests
{
    public class GPFunctionFactoryTests
    {
        [Fact]
        public void ListsBothToolsAndGivesEachByName()
        {
            IGPFunctionFactory factory = new GPFunctionFactory();
            IEnumGPName names = factory.GetFunctionNames();
            List<string> listed = new List<string>();
            // Next returns null after the last name, which ends the loop; joining the three
            // properties lets one assertion check all of them.
            for (IGPName name = names.Next(); name != null; name = names.Next())
                listed.Add(name.Name + "|" + name.DisplayName + "|" + name.Category);

            // Assert.Equal compares the sequences in order, so the listing order is part of what
            // is checked.
            Assert.Equal(new[] { "MrSIDPointFileInfo|MrSID Point File Information|MrSID Support", "MrSIDImport|MrSID to Multipoint|MrSID Support" }, listed);
            foreach (string tool in new[] { "MrSIDPointFileInfo", "MrSIDImport" })
            {
                Assert.Equal(tool, factory.GetFunction(tool).Name);
                Assert.Equal(tool, factory.GetFunctionName(tool).Name);
            }
        }

        [Fact]
        public void AnUnknownNameThrows()
        {
            IGPFunctionFactory factory = new GPFunctionFactory();
            Assert.Throws<GPException>(() => factory.GetFunction("MrSIDUnknown"));
            Assert.Throws<GPException>(() => factory.GetFunctionName("MrSIDUnknown"));
        }

        [Fact]
        public void RegistrationAddsTheCategoryKeyAndUnregistrationRemovesIt()
        {
            // As RegistrationServices does: the class's [ComRegisterFunction] method gets its class key.
            Type type = typeof(GPFunctionFactory);
            // The "B" format wraps the GUID in braces, and it is upper-cased to form the CLSID
            // subkey under HKEY_CLASSES_ROOT.
            string classKey = "CLSID\\" + type.GUID.ToString("B").ToUpperInvariant();
            string categoryKey = classKey + "\\Implemented Categories\\{FD939A4A-955D-4094-B440-77083E410F41}";
            MethodInfo[] methods = type.GetMethods(BindingFlags.Static | BindingFlags.NonPublic);
            // The argument is the full key path as text, including the hive name, which is the
            // form the registration method receives.
            object[] regKey = { "HKEY_CLASSES_ROOT\\" + classKey };

            methods.Single(m => m.IsDefined(typeof(ComRegisterFunctionAttribute))).Invoke(null, regKey);
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(categoryKey))
                Assert.NotNull(key);

            methods.Single(m => m.IsDefined(typeof(ComUnregisterFunctionAttribute))).Invoke(null, regKey);
            // OpenSubKey returns null for a missing key, so this passes only if unregistration
            // deleted the category key.
            Assert.Null(Registry.ClassesRoot.OpenSubKey(categoryKey));
        }
    }
}
