// Stand-in for the GIS host's object model, namespace ESRI.ArcGIS.esriSystem: ordered arrays,
// names, UIDs, the cancel tracker and the licence manager. Not the host; see README.md.
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public interface IArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object element);
    }

    /// <summary>An ordered list.</summary>
    public class ArrayClass : IArray
    {
        private readonly List<object> _elements = new List<object>();

        public int Count
        {
            get { return _elements.Count; }
        }

        public object get_Element(int index)
        {
            return _elements[index];
        }

        public void Add(object element)
        {
            _elements.Add(element);
        }
    }

    public class Array : ArrayClass
    {
    }

    /// <summary>A name object that opens what it names.</summary>
    public interface IName
    {
        object Open();
    }

    public interface UID
    {
        string Value { get; set; }
    }

    public class UIDClass : UID
    {
        public string Value { get; set; }
    }

    /// <summary>Handed in by the host; Continue is false once the user has cancelled.</summary>
    public interface ITrackCancel
    {
        bool Continue();
        void Cancel();
    }

    public interface ILongArray
    {
    }

    public enum esriLicenseProductCode
    {
        esriLicenseProductCodeEngine,
        esriLicenseProductCodeEngineGeoDB,
        esriLicenseProductCodeBasic,
        esriLicenseProductCodeStandard,
        esriLicenseProductCodeAdvanced,
    }

    public enum esriLicenseStatus
    {
        esriLicenseAvailable,
        esriLicenseNotLicensed,
    }

    public interface IAoInitialize
    {
        esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode);
        esriLicenseStatus Initialize(esriLicenseProductCode productCode);
        void Shutdown();
    }

    /// <summary>
    /// Stands for the host's licence manager, which can't be had here: it refuses every product.
    /// </summary>
    public class AoInitializeClass : IAoInitialize
    {
        public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode)
        {
            return esriLicenseStatus.esriLicenseNotLicensed;
        }

        public esriLicenseStatus Initialize(esriLicenseProductCode productCode)
        {
            return esriLicenseStatus.esriLicenseNotLicensed;
        }

        public void Shutdown()
        {
        }
    }
}
