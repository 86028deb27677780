// Stand-in for the GIS host's object model, namespace ESRI.ArcGIS.Geodatabase: fields, feature
// classes, cursors and names in a geodatabase that lives in memory for the process. A workspace
// is a folder path, and a feature class lives in it under its name. Not the host; see README.md.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriFieldType
    {
        esriFieldTypeInteger,
        esriFieldTypeDouble,
        esriFieldTypeString,
        esriFieldTypeOID,
        esriFieldTypeGeometry,
    }

    public enum esriFeatureType
    {
        esriFTSimple,
    }

    #region Fields
    public interface IField
    {
        string Name { get; }
        esriFieldType Type { get; }
    }

    /// <summary>Each X_2 setter sets the same value as X.</summary>
    public interface IFieldEdit : IField
    {
        new string Name { get; set; }
        string Name_2 { set; }
        new esriFieldType Type { get; set; }
        esriFieldType Type_2 { set; }
        IGeometryDef GeometryDef { set; }
        IGeometryDef GeometryDef_2 { set; }
    }

    public class FieldClass : IFieldEdit
    {
        public string Name { get; set; }
        public string Name_2 { set { Name = value; } }
        public esriFieldType Type { get; set; }
        public esriFieldType Type_2 { set { Type = value; } }
        public IGeometryDef GeometryDef { get; set; }
        public IGeometryDef GeometryDef_2 { set { GeometryDef = value; } }
    }

    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int index);
        /// <summary>Ignores case; -1 when there is no such field.</summary>
        int FindField(string name);
    }

    public interface IFieldsEdit : IFields
    {
        void AddField(IField field);
    }

    public class FieldsClass : IFields, IFieldsEdit
    {
        private readonly List<IField> _fields = new List<IField>();

        public int FieldCount
        {
            get { return _fields.Count; }
        }

        public IField get_Field(int index)
        {
            return _fields[index];
        }

        public int FindField(string name)
        {
            return _fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void AddField(IField field)
        {
            _fields.Add(field);
        }
    }

    public interface IGeometryDef
    {
    }

    /// <summary>Each X_2 setter sets the same value as X.</summary>
    public interface IGeometryDefEdit
    {
        esriGeometryType GeometryType { set; }
        esriGeometryType GeometryType_2 { set; }
        bool HasZ { set; }
        bool HasZ_2 { set; }
        bool HasM { set; }
        bool HasM_2 { set; }
        ISpatialReference SpatialReference { set; }
        ISpatialReference SpatialReference_2 { set; }
        int GridCount { set; }
        int GridCount_2 { set; }
        /// <summary>A COMException for an index outside GridCount or a negative size.</summary>
        void set_GridSize(int index, double size);
    }

    public class GeometryDefClass : IGeometryDef, IGeometryDefEdit
    {
        private double[] _gridSizes = new double[0];

        public esriGeometryType GeometryType { get; set; }
        public esriGeometryType GeometryType_2 { set { GeometryType = value; } }
        public bool HasZ { get; set; }
        public bool HasZ_2 { set { HasZ = value; } }
        public bool HasM { get; set; }
        public bool HasM_2 { set { HasM = value; } }
        public ISpatialReference SpatialReference { get; set; }
        public ISpatialReference SpatialReference_2 { set { SpatialReference = value; } }

        public int GridCount
        {
            get { return _gridSizes.Length; }
            set { System.Array.Resize(ref _gridSizes, value); }
        }

        public int GridCount_2 { set { GridCount = value; } }

        public void set_GridSize(int index, double size)
        {
            if (index < 0 || index >= _gridSizes.Length || size < 0)
                throw new COMException("Invalid grid size " + size + " at index " + index + ".");
            _gridSizes[index] = size;
        }
    }

    public interface IEnumFieldError
    {
    }

    public interface IFieldChecker
    {
        IWorkspace ValidateWorkspace { set; }
        void Validate(IFields fields, out IEnumFieldError fieldErrors, out IFields fixedFields);
    }

    /// <summary>Every field is valid here, so Validate hands back a copy of the fields.</summary>
    public class FieldCheckerClass : IFieldChecker
    {
        /// <summary>
        /// The workspace is dropped here, unlike the geodatabase's field checker, which checks
        /// field names against the rules of the workspace it is given.
        /// </summary>
        public IWorkspace ValidateWorkspace { set { } }

        public void Validate(IFields fields, out IEnumFieldError fieldErrors, out IFields fixedFields)
        {
            FieldsClass copy = new FieldsClass();
            for (int i = 0; i < fields.FieldCount; i++)
                copy.AddField(fields.get_Field(i));
            fieldErrors = null;
            fixedFields = copy;
        }
    }

    public interface IObjectClassDescription
    {
        IFields RequiredFields { get; }
        UID InstanceCLSID { get; }
        UID ClassExtensionCLSID { get; }
    }

    public interface IFeatureClassDescription
    {
        string ShapeFieldName { get; }
    }

    /// <summary>The required fields of a simple feature class: OBJECTID and Shape.</summary>
    public class FeatureClassDescriptionClass : IFeatureClassDescription, IObjectClassDescription
    {
        public string ShapeFieldName
        {
            get { return "Shape"; }
        }

        public IFields RequiredFields
        {
            get
            {
                FieldsClass fields = new FieldsClass();
                FieldClass objectId = new FieldClass();
                objectId.Name = "OBJECTID";
                objectId.Type = esriFieldType.esriFieldTypeOID;
                fields.AddField(objectId);
                FieldClass shape = new FieldClass();
                shape.Name = ShapeFieldName;
                shape.Type = esriFieldType.esriFieldTypeGeometry;
                shape.GeometryDef = new GeometryDefClass();
                fields.AddField(shape);
                return fields;
            }
        }

        /// <summary>
        /// Null in this stub, whereas the geodatabase's feature class description gives the class
        /// identifier of a simple feature.
        /// </summary>
        public UID InstanceCLSID
        {
            get { return null; }
        }

        public UID ClassExtensionCLSID
        {
            get { return null; }
        }
    }
    #endregion

    #region Workspaces and names
    public interface IWorkspace
    {
    }

    public interface IFeatureWorkspace
    {
        /// <summary>A COMException where the name is taken.</summary>
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
    }

    public interface IFeatureDataset
    {
        IWorkspace Workspace { get; }
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
    }

    public interface IDataset
    {
        bool CanDelete();
    }

    public interface IWorkspaceName
    {
    }

    public interface IDatasetName
    {
        IWorkspaceName WorkspaceName { get; }
    }

    public interface IFeatureClassName
    {
        /// <summary>Null: the stand-in has no feature datasets.</summary>
        IDatasetName FeatureDatasetName { get; }
    }

    /// <summary>A folder path and the feature classes in it, for the life of the process.</summary>
    internal class Workspace : IWorkspace, IFeatureWorkspace
    {
        private static readonly ConcurrentDictionary<string, Workspace> Workspaces = new ConcurrentDictionary<string, Workspace>();

        internal readonly ConcurrentDictionary<string, FeatureClass> FeatureClasses = new ConcurrentDictionary<string, FeatureClass>(StringComparer.OrdinalIgnoreCase);

        private Workspace(string pathName)
        {
            PathName = pathName;
        }

        public string PathName { get; private set; }

        internal static Workspace At(string pathName)
        {
            return Workspaces.GetOrAdd(pathName.Replace('\\', '/').TrimEnd('/'), p => new Workspace(p));
        }

        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
        {
            FeatureClass featureClass = new FeatureClass(this, name, fields, shapeFieldName);
            if (!FeatureClasses.TryAdd(name, featureClass))
                throw new COMException("Feature class " + name + " already exists in " + PathName + ".");
            return featureClass;
        }
    }

    internal class WorkspaceNameClass : IWorkspaceName, IName
    {
        private readonly string _pathName;

        internal WorkspaceNameClass(string pathName)
        {
            _pathName = pathName;
        }

        public object Open()
        {
            return Workspace.At(_pathName);
        }
    }

    internal class FeatureClassNameClass : IFeatureClassName, IDatasetName, IName
    {
        internal FeatureClassNameClass(IDataElement catalogPath)
        {
            Name = catalogPath.Name;
            WorkspaceName = new WorkspaceNameClass(catalogPath.GetPath());
        }

        public string Name { get; private set; }
        public IWorkspaceName WorkspaceName { get; private set; }

        public IDatasetName FeatureDatasetName
        {
            get { return null; }
        }

        public object Open()
        {
            FeatureClass featureClass;
            if (!((Workspace)((IName)WorkspaceName).Open()).FeatureClasses.TryGetValue(Name, out featureClass))
                throw new COMException("Feature class " + Name + " does not exist.");
            return featureClass;
        }
    }
    #endregion

    #region Feature classes, features and cursors
    public interface IQueryFilter
    {
    }

    public interface IFeatureClass
    {
        IFields Fields { get; }
        int FeatureCount(IQueryFilter filter);
        IFeatureCursor Search(IQueryFilter filter, bool recycling);
        /// <summary>A cursor that holds the rows inserted through it until Flush.</summary>
        IFeatureCursor Insert(bool useBuffering);
        IFeatureBuffer CreateFeatureBuffer();
    }

    public interface IFeatureBuffer
    {
        IGeometry Shape { get; set; }
        IFields Fields { get; }
        object get_Value(int index);
        /// <summary>A COMException for an index outside the fields or a value the field's type can't hold.</summary>
        void set_Value(int index, object value);
    }

    public interface IFeature : IFeatureBuffer
    {
    }

    public interface ICursor
    {
    }

    public interface IFeatureCursor
    {
        object InsertFeature(IFeatureBuffer buffer);
        void Flush();
        /// <summary>The next feature, or null at the end.</summary>
        IFeature NextFeature();
    }

    internal class FeatureClass : IFeatureClass, IDataset
    {
        private readonly Workspace _workspace;
        private readonly string _shapeFieldName;
        private readonly int _objectIdField;
        private int _lastObjectId;
        internal readonly List<Feature> Rows = new List<Feature>();

        internal FeatureClass(Workspace workspace, string name, IFields fields, string shapeFieldName)
        {
            _workspace = workspace;
            Name = name;
            Fields = fields;
            _shapeFieldName = shapeFieldName;
            _objectIdField = Enumerable.Range(0, fields.FieldCount).FirstOrDefault(i => fields.get_Field(i).Type == esriFieldType.esriFieldTypeOID);
        }

        public string Name { get; private set; }
        public IFields Fields { get; private set; }

        /// <summary>
        /// Counts every row whatever the filter is; the geodatabase counts only the rows that the
        /// query filter selects.
        /// </summary>
        public int FeatureCount(IQueryFilter filter)
        {
            return Rows.Count;
        }

        /// <summary>
        /// The filter and the recycling flag are ignored, so every row comes back in insert order,
        /// whereas the geodatabase's search returns only the rows that the filter selects.
        /// </summary>
        public IFeatureCursor Search(IQueryFilter filter, bool recycling)
        {
            return new FeatureCursor(this, Rows.ToList());
        }

        /// <summary>
        /// The buffering flag is ignored, and rows reach the class only when Flush runs, whereas
        /// the geodatabase's insert cursor without buffering writes each row as it is inserted.
        /// </summary>
        public IFeatureCursor Insert(bool useBuffering)
        {
            return new FeatureCursor(this, null);
        }

        public IFeatureBuffer CreateFeatureBuffer()
        {
            return new Feature(Fields, Fields.FindField(_shapeFieldName));
        }

        internal void Commit(Feature feature)
        {
            feature.Values[_objectIdField] = ++_lastObjectId;
            Rows.Add(feature);
        }

        public bool CanDelete()
        {
            return true;
        }

        internal void Delete()
        {
            FeatureClass removed;
            _workspace.FeatureClasses.TryRemove(Name, out removed);
        }
    }

    internal class Feature : IFeature
    {
        internal readonly object[] Values;
        private readonly int _shapeField;

        internal Feature(IFields fields, int shapeField)
        {
            Fields = fields;
            Values = new object[fields.FieldCount];
            _shapeField = shapeField;
        }

        public IFields Fields { get; private set; }

        public IGeometry Shape
        {
            get { return (IGeometry)Values[_shapeField]; }
            set { set_Value(_shapeField, value); }
        }

        public object get_Value(int index)
        {
            return Values[index];
        }

        public void set_Value(int index, object value)
        {
            if (index < 0 || index >= Values.Length)
                throw new COMException("No field at index " + index + ".");
            Values[index] = Held(Fields.get_Field(index), value);
        }

        /// <summary>The value as the field's type holds it; a COMException where it can't.</summary>
        private static object Held(IField field, object value)
        {
            if (value == null)
                return null;
            bool integral = value is int || value is short;
            switch (field.Type)
            {
                case esriFieldType.esriFieldTypeInteger:
                case esriFieldType.esriFieldTypeOID:
                    if (integral) return Convert.ToInt32(value);
                    break;
                case esriFieldType.esriFieldTypeDouble:
                    if (integral || value is long || value is float || value is double) return Convert.ToDouble(value);
                    break;
                case esriFieldType.esriFieldTypeString:
                    if (value is string) return value;
                    break;
                default:
                    // A shape must be of the type that the field's geometry definition names.
                    IGeometry geometry = value as IGeometry;
                    if (geometry != null && geometry.GeometryType == ((GeometryDefClass)((FieldClass)field).GeometryDef).GeometryType) return value;
                    break;
            }
            throw new COMException("Field " + field.Name + " can't hold the value " + value + ".");
        }

        internal Feature Copy()
        {
            Feature copy = new Feature(Fields, _shapeField);
            System.Array.Copy(Values, copy.Values, Values.Length);
            return copy;
        }
    }

    /// <summary>An insert cursor (rows null) holds its rows until Flush; a search cursor walks a snapshot.</summary>
    internal class FeatureCursor : IFeatureCursor, ICursor
    {
        private readonly FeatureClass _featureClass;
        private readonly List<Feature> _rows;
        private readonly List<Feature> _pending = new List<Feature>();
        private int _next;

        internal FeatureCursor(FeatureClass featureClass, List<Feature> rows)
        {
            _featureClass = featureClass;
            _rows = rows;
        }

        /// <summary>
        /// Returns null, whereas the geodatabase's insert cursor returns the new row's object ID;
        /// in this stub the ID is set only when Flush commits the row.
        /// </summary>
        public object InsertFeature(IFeatureBuffer buffer)
        {
            _pending.Add(((Feature)buffer).Copy());
            return null;
        }

        public void Flush()
        {
            _pending.ForEach(_featureClass.Commit);
            _pending.Clear();
        }

        public IFeature NextFeature()
        {
            return _rows != null && _next < _rows.Count ? _rows[_next++] : null;
        }
    }

    public interface IDataStatistics
    {
        string Field { set; }
        ICursor Cursor { set; }
        IStatisticsResults Statistics { get; }
    }

    public interface IStatisticsResults
    {
        double Minimum { get; }
    }

    /// <summary>Computes the statistics of one field over the rows of its cursor.</summary>
    public class DataStatisticsClass : IDataStatistics, IStatisticsResults
    {
        public string Field { get; set; }
        public ICursor Cursor { get; set; }
        public double Minimum { get; private set; }

        public IStatisticsResults Statistics
        {
            get
            {
                IFeatureCursor cursor = (IFeatureCursor)Cursor;
                List<double> values = new List<double>();
                for (IFeature feature = cursor.NextFeature(); feature != null; feature = cursor.NextFeature())
                {
                    object value = feature.get_Value(feature.Fields.FindField(Field));
                    if (value != null)
                        values.Add(Convert.ToDouble(value));
                }
                Minimum = values.Min();
                return this;
            }
        }
    }
    #endregion
}
