// Stand-in for the GIS host's object model, namespace ESRI.ArcGIS.Geoprocessing: parameters,
// utilities, the environment manager and the function framework. Not the host; see README.md.
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geoprocessing
{
    #region Parameters
    public enum esriGPParameterDirection
    {
        esriGPParameterDirectionInput,
        esriGPParameterDirectionOutput,
    }

    public enum esriGPParameterType
    {
        esriGPParameterTypeRequired,
        esriGPParameterTypeOptional,
        esriGPParameterTypeDerived,
    }

    public interface IGPParameter
    {
        string Name { get; }
        string DisplayName { get; }
        IGPValue Value { get; }
        esriGPParameterDirection Direction { get; }
        esriGPParameterType ParameterType { get; }
        IGPDomain Domain { get; }
    }

    public interface IGPParameterEdit
    {
        string Name { set; }
        string DisplayName { set; }
        IGPDataType DataType { set; }
        IGPValue Value { set; }
        esriGPParameterDirection Direction { set; }
        esriGPParameterType ParameterType { set; }
        IGPDomain Domain { set; }
        bool Enabled { set; }
    }

    public interface IGPParameterEdit3 : IGPParameterEdit
    {
        IGPSchema Schema { set; }
        UID ControlCLSID { set; }
    }

    /// <summary>Keeps all that is set on it.</summary>
    public class GPParameterClass : IGPParameter, IGPParameterEdit3
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public IGPDataType DataType { get; set; }
        public IGPValue Value { get; set; }
        public esriGPParameterDirection Direction { get; set; }
        public esriGPParameterType ParameterType { get; set; }
        public IGPDomain Domain { get; set; }
        public bool Enabled { get; set; }
        public IGPSchema Schema { get; set; }
        public UID ControlCLSID { get; set; }
    }

    public interface IGPSchema
    {
    }

    public interface IGPFeatureSchema : IGPSchema
    {
        IFields AdditionalFields { set; }
        esriFeatureType FeatureType { set; }
        esriGeometryType GeometryType { set; }
    }

    public class GPFeatureSchemaClass : IGPFeatureSchema
    {
        public IFields AdditionalFields { get; set; }
        public esriFeatureType FeatureType { get; set; }
        public esriGeometryType GeometryType { get; set; }
    }
    #endregion

    #region Utilities
    public interface IGPUtilities
    {
        /// <summary>A parameter gives its Value, a value itself.</summary>
        IGPValue UnpackGPValue(object value);
        IGPMessages InternalValidate(IArray parameters, IArray values, bool updateValues, bool validateOutput, IGPEnvironmentManager environmentManager);
        IName CreateFeatureClassName(string catalogPath);
        bool Exists(IGPValue value);
        IDataset OpenDataset(IGPValue value);
        void Delete(IGPValue value);
    }

    public class GPUtilitiesClass : IGPUtilities
    {
        public IGPValue UnpackGPValue(object value)
        {
            IGPParameter parameter = value as IGPParameter;
            return parameter != null ? parameter.Value : (IGPValue)value;
        }

        /// <summary>
        /// One message per parameter: an error where a required parameter is empty or a value (each
        /// member of a multi-value) falls outside its domain, else an empty message.
        /// </summary>
        public IGPMessages InternalValidate(IArray parameters, IArray values, bool updateValues, bool validateOutput, IGPEnvironmentManager environmentManager)
        {
            // updateValues and environmentManager are not read, and data types, whether inputs
            // exist and whether outputs may be overwritten all go unchecked, though the host's
            // validation reports them.
            GPMessagesClass messages = new GPMessagesClass();
            for (int i = 0; i < parameters.Count; i++)
            {
                IGPParameter parameter = (IGPParameter)parameters.get_Element(i);
                string error = Validate(parameter, UnpackGPValue(values.get_Element(i)), validateOutput);
                messages.Add(error == null ? esriGPMessageType.esriGPMessageTypeEmpty : esriGPMessageType.esriGPMessageTypeError, error ?? "");
            }
            return messages;
        }

        private static string Validate(IGPParameter parameter, IGPValue value, bool validateOutput)
        {
            if (parameter.Direction == esriGPParameterDirection.esriGPParameterDirectionOutput && !validateOutput)
                return null;
            if (value.IsEmpty())
                return parameter.ParameterType == esriGPParameterType.esriGPParameterTypeRequired ? parameter.DisplayName + ": Value is required." : null;
            IGPMultiValue multiValue = value as IGPMultiValue;
            List<IGPValue> members = multiValue == null
                ? new List<IGPValue> { value }
                : Enumerable.Range(0, multiValue.Count).Select(multiValue.get_Value).ToList();
            IGPValue outside = members.Find(m => parameter.Domain != null && !parameter.Domain.MemberOf(m));
            return outside == null ? null : parameter.DisplayName + ": " + outside.GetAsText() + " is not a valid value.";
        }

        public IName CreateFeatureClassName(string catalogPath)
        {
            DEFeatureClassClass featureClass = new DEFeatureClassClass();
            featureClass.CatalogPath = catalogPath;
            return new FeatureClassNameClass(featureClass);
        }

        public bool Exists(IGPValue value)
        {
            return Workspace.At(((IDataElement)value).GetPath()).FeatureClasses.ContainsKey(((IDataElement)value).Name);
        }

        /// <summary>A COMException where the dataset does not exist.</summary>
        public IDataset OpenDataset(IGPValue value)
        {
            return (IDataset)CreateFeatureClassName(((IDataElement)value).CatalogPath).Open();
        }

        public void Delete(IGPValue value)
        {
            ((FeatureClass)OpenDataset(value)).Delete();
        }
    }

    public class GPUtilities : GPUtilitiesClass
    {
    }
    #endregion

    #region Environments
    public interface IGPEnvironment
    {
        IGPValue Value { get; }
    }

    public interface IGPEnvironmentManager
    {
        /// <summary>The named environment, or null when there is none.</summary>
        IGPEnvironment FindEnvironment(string name);
    }

    public interface IGeoProcessorSettings
    {
        bool OverwriteOutput { get; set; }
    }

    internal class GPEnvironmentClass : IGPEnvironment
    {
        public IGPValue Value { get; set; }
    }

    /// <summary>The environments a tool reads, with their default values; OverwriteOutput is false by default.</summary>
    public class GPEnvironmentManagerClass : IGPEnvironmentManager, IGeoProcessorSettings
    {
        private readonly Dictionary<string, IGPEnvironment> _environments = new Dictionary<string, IGPEnvironment>();

        /// <summary>
        /// Only these eight environments exist, so FindEnvironment gives null for the many other
        /// names the host's manager knows.
        /// </summary>
        public GPEnvironmentManagerClass()
        {
            Add("outputZFlag", new GPStringTypeClass().CreateValue("Same As Input"));
            Add("outputCoordinateSystem", new GPCoordinateSystem());
            Add("configKeyword", new GPStringClass());
            Add("scratchWorkspace", new DEWorkspaceClass());
            Add("spatialGrid1", new GPDoubleTypeClass().CreateValue("0"));
            Add("spatialGrid2", new GPDoubleTypeClass().CreateValue("0"));
            Add("spatialGrid3", new GPDoubleTypeClass().CreateValue("0"));
            Add("extent", new GPExtentClass());
        }

        private void Add(string name, IGPValue value)
        {
            GPEnvironmentClass environment = new GPEnvironmentClass();
            environment.Value = value;
            _environments.Add(name, environment);
        }

        public bool OverwriteOutput { get; set; }

        public IGPEnvironment FindEnvironment(string name)
        {
            IGPEnvironment environment;
            _environments.TryGetValue(name, out environment);
            return environment;
        }
    }
    #endregion

    #region Functions
    public interface IGPFunction
    {
        string Name { get; }
        IArray ParameterInfo { get; }
        bool IsLicensed();
        IGPMessages Validate(IArray paramValues, bool updateValues, IGPEnvironmentManager envMgr);
        void Execute(IArray paramValues, ITrackCancel trackCancel, IGPEnvironmentManager envMgr, IGPMessages messages);
    }

    public interface IGPFunction2 : IGPFunction
    {
    }

    public interface IGPFunctionFactory
    {
        IGPFunction GetFunction(string name);
        IGPName GetFunctionName(string name);
        IEnumGPName GetFunctionNames();
    }

    public interface IGPName
    {
        string Category { get; set; }
        string Description { get; set; }
        string DisplayName { get; set; }
        string Name { get; set; }
        IGPFunctionFactory Factory { get; set; }
    }

    public interface IGPFunctionName
    {
    }

    /// <summary>Names a function; opening it asks its factory for the function.</summary>
    public class GPFunctionNameClass : IGPFunctionName, IGPName, IName
    {
        public string Category { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public IGPFunctionFactory Factory { get; set; }

        public object Open()
        {
            return Factory.GetFunction(Name);
        }
    }

    public interface IEnumGPName
    {
        /// <summary>The next name, or null at the end.</summary>
        IGPName Next();
    }

    public class EnumGPNameClass : ArrayClass, IEnumGPName
    {
        private int _next;

        public IGPName Next()
        {
            return _next < Count ? (IGPName)get_Element(_next++) : null;
        }
    }

    public interface IEnumGPEnvironment
    {
    }
    #endregion
}
