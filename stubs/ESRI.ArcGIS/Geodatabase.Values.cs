// Stand-in for the GIS host's object model, namespace ESRI.ArcGIS.Geodatabase: geoprocessing
// values, their data types and domains, and messages. Not the host; see README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    #region Values and data types
    public interface IGPValue
    {
        IGPDataType DataType { get; }
        string GetAsText();
        void SetAsText(string text);
        bool IsEmpty();
    }

    public interface IGPDataType
    {
        /// <summary>The type's class name without its Type and Class endings ("DEFile" for DEFileType).</summary>
        string Name { get; }
        IGPValue CreateValue(string text);
    }

    public abstract class GPDataTypeBase<TValue> : IGPDataType where TValue : IGPValue, new()
    {
        public string Name
        {
            get
            {
                string name = GetType().Name;
                if (name.EndsWith("Class")) name = name.Substring(0, name.Length - "Class".Length);
                if (name.EndsWith("Type")) name = name.Substring(0, name.Length - "Type".Length);
                return name;
            }
        }

        public IGPValue CreateValue(string text)
        {
            IGPValue value = NewValue();
            value.SetAsText(text);
            return value;
        }

        protected virtual IGPValue NewValue()
        {
            return new TValue();
        }
    }

    /// <summary>A value that is empty while its text is.</summary>
    public abstract class GPValueBase<TType> : IGPValue where TType : IGPDataType, new()
    {
        public virtual IGPDataType DataType
        {
            get { return new TType(); }
        }

        public abstract string GetAsText();
        public abstract void SetAsText(string text);

        public bool IsEmpty()
        {
            return GetAsText().Length == 0;
        }
    }

    public interface IGPString
    {
        string Value { get; set; }
    }

    public class GPStringClass : GPValueBase<GPStringTypeClass>, IGPString
    {
        private string _value = "";

        public string Value
        {
            get { return _value; }
            set { _value = value ?? ""; }
        }

        public override string GetAsText() { return Value; }
        public override void SetAsText(string text) { Value = text; }
    }

    public class GPStringTypeClass : GPDataTypeBase<GPStringClass> { }
    public class GPStringType : GPStringTypeClass { }

    public interface IGPDouble
    {
        double Value { get; set; }
    }

    public class GPDoubleClass : GPValueBase<GPDoubleTypeClass>, IGPDouble
    {
        private double? _value;

        public double Value
        {
            get { return _value ?? 0.0; }
            set { _value = value; }
        }

        public override string GetAsText()
        {
            return _value.HasValue ? _value.Value.ToString("R", CultureInfo.InvariantCulture) : "";
        }

        public override void SetAsText(string text)
        {
            _value = string.IsNullOrWhiteSpace(text) ? (double?)null : double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }

    public class GPDouble : GPDoubleClass { }
    public class GPDoubleTypeClass : GPDataTypeBase<GPDoubleClass> { }
    public class GPDoubleType : GPDoubleTypeClass { }

    public class GPLongClass : GPValueBase<GPLongType>
    {
        private long? _value;

        public override string GetAsText()
        {
            return _value.HasValue ? _value.Value.ToString(CultureInfo.InvariantCulture) : "";
        }

        public override void SetAsText(string text)
        {
            _value = string.IsNullOrWhiteSpace(text) ? (long?)null : long.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    public class GPLongType : GPDataTypeBase<GPLongClass> { }

    public interface IGPBoolean
    {
        bool Value { get; set; }
    }

    public class GPBooleanClass : GPValueBase<GPBooleanTypeClass>, IGPBoolean
    {
        public bool Value { get; set; }

        public override string GetAsText() { return Value ? "true" : "false"; }
        public override void SetAsText(string text) { Value = bool.Parse(text); }
    }

    public class GPBooleanTypeClass : GPDataTypeBase<GPBooleanClass> { }

    /// <summary>A catalog path: Name is its last part and GetPath() the rest, split on '\' and '/'.</summary>
    public interface IDataElement
    {
        string CatalogPath { get; set; }
        string Name { get; }
        string GetPath();
    }

    public abstract class DataElementBase<TType> : GPValueBase<TType>, IDataElement where TType : IGPDataType, new()
    {
        private string _catalogPath = "";

        public string CatalogPath
        {
            get { return _catalogPath; }
            set { _catalogPath = value ?? ""; }
        }

        public string Name
        {
            get { return CatalogPath.Substring(LastSeparator() + 1); }
        }

        public string GetPath()
        {
            return LastSeparator() < 0 ? "" : CatalogPath.Substring(0, LastSeparator());
        }

        private int LastSeparator()
        {
            return CatalogPath.LastIndexOfAny(new[] { '\\', '/' });
        }

        public override string GetAsText() { return CatalogPath; }
        public override void SetAsText(string text) { CatalogPath = text; }
    }

    public interface IDEWorkspace
    {
    }

    public class DEWorkspaceClass : DataElementBase<DEWorkspaceTypeClass>, IDEWorkspace { }
    public class DEWorkspaceTypeClass : GPDataTypeBase<DEWorkspaceClass> { }

    public class DEFeatureClassClass : DataElementBase<DEFeatureClassTypeClass> { }
    public class DEFeatureClassTypeClass : GPDataTypeBase<DEFeatureClassClass> { }
    public class DEFeatureClassType : DEFeatureClassTypeClass { }

    public interface IGPCoordinateSystem
    {
        ISpatialReference SpatialReference { get; set; }
    }

    public interface IGPSpatialReference
    {
        ISpatialReference SpatialReference { get; set; }
    }

    /// <summary>A coordinate system; its text is its WKT, and SpatialReference is null while it is empty.</summary>
    public class GPCoordinateSystem : GPValueBase<GPCoordinateSystemType>, IGPCoordinateSystem, IGPSpatialReference
    {
        public ISpatialReference SpatialReference { get; set; }

        public override string GetAsText()
        {
            WktSpatialReference spatialReference = SpatialReference as WktSpatialReference;
            return spatialReference == null ? "" : spatialReference.Wkt;
        }

        public override void SetAsText(string text)
        {
            SpatialReference = string.IsNullOrWhiteSpace(text) ? null : new WktSpatialReference(text);
        }
    }

    public class GPCoordinateSystemType : GPDataTypeBase<GPCoordinateSystem> { }

    public class GPSpatialReferenceClass : GPCoordinateSystem
    {
        public override IGPDataType DataType
        {
            get { return new GPSpatialReferenceTypeClass(); }
        }
    }

    public class GPSpatialReferenceTypeClass : GPDataTypeBase<GPSpatialReferenceClass> { }

    public enum esriGPExtentEnum
    {
        esriGPExtentDefault,
        esriGPExtentValue,
    }

    public interface IGPExtent
    {
        IEnvelope GetExtent(out esriGPExtentEnum extentType);
    }

    /// <summary>An extent; its text is "xmin ymin xmax ymax", and GetExtent gives null while it is unset.</summary>
    public class GPExtentClass : GPValueBase<GPExtentTypeClass>, IGPExtent
    {
        private IEnvelope _envelope;

        public IEnvelope GetExtent(out esriGPExtentEnum extentType)
        {
            extentType = _envelope == null ? esriGPExtentEnum.esriGPExtentDefault : esriGPExtentEnum.esriGPExtentValue;
            return _envelope;
        }

        public override string GetAsText()
        {
            return _envelope == null ? "" : string.Join(" ", new[] { _envelope.XMin, _envelope.YMin, _envelope.XMax, _envelope.YMax }.Select(c => c.ToString("R", CultureInfo.InvariantCulture)));
        }

        public override void SetAsText(string text)
        {
            _envelope = null;
            if (string.IsNullOrWhiteSpace(text))
                return;
            double[] c = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(t => double.Parse(t, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
            _envelope = new EnvelopeClass();
            _envelope.PutCoords(c[0], c[1], c[2], c[3]);
        }
    }

    public class GPExtentTypeClass : GPDataTypeBase<GPExtentClass> { }

    public interface IGPMultiValue
    {
        IGPDataType MemberDataType { get; set; }
        int Count { get; }
        IGPValue get_Value(int index);
    }

    public interface IGPMultiValueType
    {
        IGPDataType MemberDataType { get; set; }
    }

    /// <summary>A list of values made by its MemberDataType; its text is theirs joined with ';'.</summary>
    public class GPMultiValueClass : GPValueBase<GPMultiValueTypeClass>, IGPMultiValue
    {
        private readonly List<IGPValue> _values = new List<IGPValue>();

        public IGPDataType MemberDataType { get; set; }

        public int Count
        {
            get { return _values.Count; }
        }

        public IGPValue get_Value(int index)
        {
            return _values[index];
        }

        public override IGPDataType DataType
        {
            get
            {
                GPMultiValueTypeClass dataType = new GPMultiValueTypeClass();
                dataType.MemberDataType = MemberDataType;
                return dataType;
            }
        }

        public override string GetAsText()
        {
            return string.Join(";", _values.Select(v => v.GetAsText()));
        }

        public override void SetAsText(string text)
        {
            _values.Clear();
            foreach (string member in (text ?? "").Split(';').Where(t => t.Trim().Length > 0))
                _values.Add(MemberDataType.CreateValue(member.Trim()));
        }
    }

    public class GPMultiValueTypeClass : GPDataTypeBase<GPMultiValueClass>, IGPMultiValueType
    {
        public IGPDataType MemberDataType { get; set; }

        protected override IGPValue NewValue()
        {
            GPMultiValueClass value = new GPMultiValueClass();
            value.MemberDataType = MemberDataType;
            return value;
        }
    }
    #endregion

    #region Domains
    /// <summary>Says whether a value is a member of the domain.</summary>
    public interface IGPDomain
    {
        bool MemberOf(IGPValue value);
    }

    public interface IGPCodedValueDomain
    {
        void AddStringCode(string value, string name);
        IGPValue get_Value(int index);
        /// <summary>The name of the value's code, or null when it is absent.</summary>
        string FindName(IGPValue value);
    }

    public class GPCodedValueDomainClass : IGPCodedValueDomain, IGPDomain
    {
        private readonly List<KeyValuePair<string, string>> _codes = new List<KeyValuePair<string, string>>();

        public void AddStringCode(string value, string name)
        {
            _codes.Add(new KeyValuePair<string, string>(value, name));
        }

        public IGPValue get_Value(int index)
        {
            GPStringClass value = new GPStringClass();
            value.Value = _codes[index].Key;
            return value;
        }

        public string FindName(IGPValue value)
        {
            string text = value.GetAsText();
            return _codes.Where(c => c.Key == text).Select(c => c.Value).FirstOrDefault();
        }

        public bool MemberOf(IGPValue value)
        {
            return FindName(value) != null;
        }
    }

    public interface IGPNumericDomain
    {
        double LowLimit { get; set; }
        bool LowLimitInclusive { get; set; }
        double HighLimit { get; set; }
        bool HighLimitInclusive { get; set; }
    }

    /// <summary>Numbers between a low and a high limit; an unset limit (NaN) does not bound.</summary>
    public class GPNumericDomainClass : IGPNumericDomain, IGPDomain
    {
        public double LowLimit { get; set; } = double.NaN;
        public bool LowLimitInclusive { get; set; } = true;
        public double HighLimit { get; set; } = double.NaN;
        public bool HighLimitInclusive { get; set; } = true;

        public bool MemberOf(IGPValue value)
        {
            double number;
            if (!double.TryParse(value.GetAsText(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return false;
            bool aboveLow = double.IsNaN(LowLimit) || (LowLimitInclusive ? number >= LowLimit : number > LowLimit);
            bool belowHigh = double.IsNaN(HighLimit) || (HighLimitInclusive ? number <= HighLimit : number < HighLimit);
            return aboveLow && belowHigh;
        }
    }
    #endregion

    #region Messages
    public enum esriGPMessageType
    {
        esriGPMessageTypeEmpty,
        esriGPMessageTypeInformative,
        esriGPMessageTypeWarning,
        esriGPMessageTypeError,
        esriGPMessageTypeAbort,
    }

    public interface IGPMessage
    {
        esriGPMessageType Type { get; }
        string Description { get; }
        bool IsError();
    }

    public interface IGPMessages
    {
        int Count { get; }
        IGPMessage GetMessage(int index);
        void AddMessage(string message);
        void AddWarning(string message);
        void AddError(int errorCode, string message);
        void AddAbort(string message);
    }

    public class GPMessageClass : IGPMessage
    {
        public GPMessageClass(esriGPMessageType type, string description)
        {
            Type = type;
            Description = description;
        }

        public esriGPMessageType Type { get; private set; }
        public string Description { get; private set; }

        public bool IsError()
        {
            return Type >= esriGPMessageType.esriGPMessageTypeError;
        }
    }

    /// <summary>The messages in order, with their kinds; as an IGPMessage, it is as severe as its most severe message.</summary>
    public class GPMessagesClass : IGPMessages, IGPMessage
    {
        private readonly List<IGPMessage> _messages = new List<IGPMessage>();

        public int Count
        {
            get { return _messages.Count; }
        }

        public IGPMessage GetMessage(int index)
        {
            return _messages[index];
        }

        internal void Add(esriGPMessageType type, string message)
        {
            _messages.Add(new GPMessageClass(type, message));
        }

        public void AddMessage(string message) { Add(esriGPMessageType.esriGPMessageTypeInformative, message); }
        public void AddWarning(string message) { Add(esriGPMessageType.esriGPMessageTypeWarning, message); }
        /// <summary>
        /// The error code is dropped; only the kind and the text are kept, whereas the host's
        /// message keeps the code as its ErrorCode.
        /// </summary>
        public void AddError(int errorCode, string message) { Add(esriGPMessageType.esriGPMessageTypeError, message); }
        public void AddAbort(string message) { Add(esriGPMessageType.esriGPMessageTypeAbort, message); }

        public esriGPMessageType Type
        {
            get { return _messages.Select(m => m.Type).DefaultIfEmpty().Max(); }
        }

        public string Description
        {
            get { return string.Join("\n", _messages.Select(m => m.Description)); }
        }

        public bool IsError()
        {
            return _messages.Any(m => m.IsError());
        }
    }
    #endregion
}
