/*
 * Creates the output feature class for a geoprocessing tool and later reports the smallest point
 * spacing stored in it. The constructor reads the output parameter at a static index set
 * beforehand through SetGPParameterIndex. It picks a folder from that parameter, the scratch
 * workspace or the input folder, and deletes an existing dataset only when overwriting is allowed.
 * It then builds the field set and creates the class either in a feature dataset or directly in a
 * workspace. The fields are the description's required fields, with the shape given a polygon or
 * multipatch geometry, followed by nine fixed attribute fields.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.DataSourcesFile;
using System.Text.RegularExpressions;

namespace MG4ArcGIS
{
    public class GPOutputFeatureClass
        :
        IGPOutputFeatureClass
    {
        // class variables
        private static int _parameterIndex;
        /// <summary>
        /// Set once by the constructor; both MinAvgPtSpc and FeatureClass read this same class.
        /// </summary>
        private IFeatureClass _featureClass;

        // constructors
        /// <exception cref="GPException"></exception>
        public GPOutputFeatureClass(IParameterValueArray parameterValueArray,
            IGPInputFolder gpInputFolder,
            ISpatialReference inputSpatialReference,
            ISpatialReference outputSpatialReference,
            IOutputHasZ outputHasZ,
            IESOverwriteOutput esOverwriteOutput,
            IESConfigKeyword esConfigKeyword,
            IESScratchWorkspace esScratchWorkspace,
            IESSpatialGrid1 esSpatialGrid1,
            IESSpatialGrid2 esSpatialGrid2,
            IESSpatialGrid3 esSpatialGrid3)
        {
            // The index is static and shared by all instances; it is 0 unless SetGPParameterIndex
            // ran first.
            IGPValue gpValue = parameterValueArray.GetGPValue(_parameterIndex);
            _featureClass = GetFeatureClass(gpValue, gpInputFolder,inputSpatialReference, outputSpatialReference,
                outputHasZ, esOverwriteOutput, esConfigKeyword, esScratchWorkspace, 
                esSpatialGrid1, esSpatialGrid2, esSpatialGrid3);
        }

        // properties
        public double MinAvgPtSpc
        { get { return GetMinAvgPtSpc(); } }

        // methods
        private double GetMinAvgPtSpc()
        {
            // Recomputed with a full scan on every read of MinAvgPtSpc; nothing is cached.
            double minAvgPtSpc;
            int featureCount = _featureClass.FeatureCount(null);
            // -1 marks a class with no features, so a negative result means no spacing data rather
            // than a real minimum.
            if (featureCount == 0)
            {
                minAvgPtSpc = -1;
            }
            else
            {
                using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
                {
                    // A non-recycling cursor is passed to DataStatistics, which walks every row once
                    // to compute the minimum; it is released once the statistics are read.
                    IFeatureCursor featureCursor = _featureClass.Search(null, false);
                    comReleaser.ManageLifetime(featureCursor);
                    ICursor cursor = featureCursor as ICursor;
                    IDataStatistics dataStatistics = new DataStatisticsClass();
                    dataStatistics.Field = "Pt_Spacing"; // Constant, not field expression
                    dataStatistics.Cursor = cursor;
                    // Minimum is the lowest Pt_Spacing among all rows the cursor returns; the null
                    // query filter above selects every feature.
                    IStatisticsResults statisticsResults = dataStatistics.Statistics;
                    minAvgPtSpc = statisticsResults.Minimum;
                }
            }
            return minAvgPtSpc;
        }

        // class methods
        public static IGPParameterEdit GetGPParameterEdit()
        {
            IGPParameterEdit gpParameterEdit = new GPParameterClass();
            IGPDataType dataType = new DEFeatureClassTypeClass();
            IGPValue gpValue = new DEFeatureClassClass();
            gpParameterEdit.Name = "out_output_feature_class"; // parameter, not constant
            gpParameterEdit.DisplayName = "Output Feature Class";
            gpParameterEdit.DataType = dataType;
            gpParameterEdit.Value = gpValue;
            // As an output parameter, its value names a feature class to create, and
            // GetFeatureClass deletes or rejects one that already exists there.
            gpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
            gpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
            return gpParameterEdit;
        }
        
        public static void SetGPParameterIndex(int index)
        {
            _parameterIndex = index;
        }

        // properties
        public IFeatureClass FeatureClass
        { get { return _featureClass; } }

        // methods
        /// <exception cref="GPException"></exception>
        private IFeatureClass GetFeatureClass(IGPValue gpValue, 
            IGPInputFolder gpInputFolder,
            ISpatialReference inputSpatialReference,
            ISpatialReference outputSpatialReference,
            IOutputHasZ outputHasZ,
            IESOverwriteOutput esOverwriteOutput,
            IESConfigKeyword esConfigKeyword,
            IESScratchWorkspace esScratchWorkspace,
            IESSpatialGrid1 esSpatialGrid1,
            IESSpatialGrid2 esSpatialGrid2,
            IESSpatialGrid3 esSpatialGrid3)
        {
            IFeatureClass featureClass;
            // the output location is taken from, in order:
            // 1) the feature class path
            // 2) the scratch workspace
            // 3) the input folder
            string featureClassNameAsText = GetFeatureClassNameAsText(gpValue);
            // For example, with a blank output path, a scratch path of "D:\scratch.gdb" and an
            // input folder of "D:\las", the chosen path is "D:\scratch.gdb".
            string featureClassPath = GetFeatureClassPath(gpValue, gpInputFolder, esScratchWorkspace);
            // The parameter value is rebuilt from the chosen folder and the original name;
            // "D:\scratch.gdb" and "tiles" give "D:\scratch.gdb\tiles". Every later step uses this
            // rebuilt value, not the one passed in.
            gpValue = GetGPValue(featureClassPath, featureClassNameAsText);
            IGPUtilities gpUtilities = new GPUtilitiesClass();
            // An existing target is removed only when overwrite is on and the dataset reports that
            // it can be deleted; otherwise a GPException stops the tool before anything is
            // changed.
            if (gpUtilities.Exists(gpValue))
            {
                // With overwrite off, an existing target is an error even when it could be
                // deleted.
                if (!esOverwriteOutput.Value)
                {
                    throw new GPException(GPExceptionSeverity.Error, "Invalid Output Feature Class. Output Feature Class Already Exists.");
                }
                IDataset dataset;
                try
                {
                    dataset = gpUtilities.OpenDataset(gpValue);
                }
                catch (COMException comException)
                {
                    throw new GPException(GPExceptionSeverity.Error, "Invalid Output Feature Class. Output Feature Class Cannot Be Opened." 
                        + ObjectToString.GetToString(gpValue), comException);
                }
                if (!dataset.CanDelete())
                {
                    throw new GPException(GPExceptionSeverity.Error, "Invalid Output Feature Class. Output Feature Class Cannot Be Deleted. Feature Class May Be Participating In A Controller Dataset: Terrain, Topology, Or Network."
                        + ObjectToString.GetToString(dataset));
                }
                // Deletion comes before creation, so if a later creation step throws, the old
                // class is already gone and no new one exists.
                gpUtilities.Delete(gpValue);
            }
            // The name object parsed from the rebuilt catalog path tells whether the target lies
            // inside a feature dataset, which picks the creation route below.
            IFeatureClassName featureClassName = GetFeatureClassName(gpValue);
            IFeatureClassDescription featureClassDescription = new FeatureClassDescriptionClass();
            // One description object is used through two interfaces: the object-class view
            // supplies the required fields and class IDs, and the feature-class view supplies the
            // shape field name.
            IObjectClassDescription objectClassDescription = featureClassDescription as IObjectClassDescription;
            IFields fields = GetFields(featureClassNameAsText, objectClassDescription, inputSpatialReference, outputSpatialReference, 
                outputHasZ, esSpatialGrid1, esSpatialGrid2, esSpatialGrid3);
            if (IsFeatureClassInFeatureDataset(featureClassName))
            {
                featureClass = GetFeatureClassFromFeatureDataset(featureClassName, featureClassNameAsText, 
                    fields, featureClassDescription, objectClassDescription,
                    esriFeatureType.esriFTSimple, esConfigKeyword);
            }
            else
            {
                featureClass = GetFeatureClassFromFeatureWorkspace(featureClassName, featureClassNameAsText, 
                    fields, featureClassDescription, objectClassDescription,
                    esriFeatureType.esriFTSimple, esConfigKeyword);
            }
            return featureClass;
        }

        private IFeatureClassName GetFeatureClassName(IGPValue gpValue)
        {
            IFeatureClassName featureClassName;
            IGPUtilities gpUtilities = new GPUtilitiesClass();
            IDataElement dataElement = gpValue as IDataElement;
            // CreateFeatureClassName parses the catalog path into a name object that carries the
            // workspace name and, when the path passes through one, the feature dataset name.
            IName name = gpUtilities.CreateFeatureClassName(dataElement.CatalogPath);
            featureClassName = name as IFeatureClassName;
            return featureClassName;
        }

        private string GetFeatureClassNameAsText(IGPValue gpValue)
        {
            string featureClassNameAsText;
            IDataElement dataElement = gpValue as IDataElement;
            // Only the name is taken here; the folder is chosen separately so that it can fall
            // back to other locations.
            featureClassNameAsText = dataElement.Name;
            return featureClassNameAsText;
        }

        private string GetFeatureClassPath(IGPValue gpValue, IGPInputFolder gpInputFolder, IESScratchWorkspace esScratchWorkspace)
        {
            string folderPath;
            string featureClassPath = GetFeatureClassPath(gpValue);
            string scratchPath = GetFeatureClassPath(esScratchWorkspace);
            string inputPath = string.Empty;
            // A null input folder leaves inputPath empty, so with a blank output path and a blank
            // scratch path the result is an empty string.
            if (gpInputFolder != null)
            {
                inputPath = GetFeatureClassPath(gpInputFolder);
            }
            // Blank means empty or whitespace only, so a scratch path of "   " falls through to
            // the input folder just as "" does.
            if (IsBlank(featureClassPath))
            {
                if (IsBlank(scratchPath))
                {
                    folderPath = inputPath;
                }
                else
                {
                    folderPath = scratchPath;
                }
            }
            else
            {
                folderPath = featureClassPath;
            }
            return folderPath;
        }

        private bool IsBlank(string text)
        {
            bool blank;
            Regex regex = new Regex("^\\s*$"); // match blank, check for blank
            // The pattern matches "" and "   " but not " a ".
            blank = regex.IsMatch(text);
            return blank;
        }

        private string GetFeatureClassPath(IGPValue gpValue)
        {
            string featureClassPath;
            IDataElement dataElement = gpValue as IDataElement;
            // GetPath gives the location that holds the element, which the caller tests for blank
            // before falling back.
            featureClassPath = dataElement.GetPath();
            return featureClassPath;
        }

        private string GetFeatureClassPath(IESScratchWorkspace esScratchWorkspace)
        {
            return esScratchWorkspace.Path;
        }

        private string GetFeatureClassPath(IGPInputFolder gpInputFolder)
        {
            return gpInputFolder.Folder;
        }

        private IGPValue GetGPValue(string featureClassPath, string featureClassNameAsText)
        {
            IGPValue gpValue;
            IGPDataType dataType = new DEFeatureClassTypeClass();
            gpValue = dataType.CreateValue(featureClassPath + "\\" + featureClassNameAsText);
            return gpValue;
        }

        /// <exception cref="GPException"></exception>
        private IFields GetFields(string featureClassNameAsText, IObjectClassDescription objectClassDescription, 
            ISpatialReference inputSpatialReference, ISpatialReference outputSpatialReference, IOutputHasZ outputHasZ,
            IESSpatialGrid1 esSpatialGrid1, IESSpatialGrid2 esSpatialGrid2, IESSpatialGrid3 esSpatialGrid3)
        {
            // Required fields go in first and the attribute fields after them, so attribute
            // positions always follow the required ones.
            IFields fields = new FieldsClass();
            IFieldsEdit fieldsEdit = fields as IFieldsEdit;
            IFields requiredFields = GetRequiredFields(featureClassNameAsText, objectClassDescription, 
                inputSpatialReference, outputSpatialReference, outputHasZ, esSpatialGrid1, esSpatialGrid2, esSpatialGrid3);
            for (int i = 0; i < requiredFields.FieldCount; i++)
            {
                IField field = requiredFields.get_Field(i);
                fieldsEdit.AddField(field);
            }
            Dictionary<string, esriFieldType> dictionary = GetFieldsDictionary();
            // The non-generic enumerator yields each pair as a DictionaryEntry, the form GetField
            // takes; fields are added in the order the dictionary enumerates them.
            System.Collections.IDictionaryEnumerator enumerator = dictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IField field = GetField(enumerator.Entry);
                fieldsEdit.AddField(field);
            }
            return fields;
        }

        /// <exception cref="GPException"></exception>
        private IFields GetRequiredFields(string featureClassNameAsText, IObjectClassDescription objectClassDescription, 
            ISpatialReference inputSpatialReference, ISpatialReference outputSpatialReference, IOutputHasZ outputHasZ,
            IESSpatialGrid1 esSpatialGrid1, IESSpatialGrid2 esSpatialGrid2, IESSpatialGrid3 esSpatialGrid3)
        {
            IFields fields = new FieldsClass();
            IFieldsEdit fieldsEdit = fields as IFieldsEdit;
            // Only the field named SHAPE is altered; every other required field is added as the
            // description returns it.
            for (int i = 0; i < objectClassDescription.RequiredFields.FieldCount; i++)
            {
                IField field = objectClassDescription.RequiredFields.get_Field(i);
                if (IsShapeField(field))
                {
                    field = GetShapeField(field, inputSpatialReference, outputSpatialReference, outputHasZ,
                        esSpatialGrid1, esSpatialGrid2, esSpatialGrid3);
                }
                fieldsEdit.AddField(field);
            }
            return fields;
        }

        private bool IsShapeField(IField field)
        {
            // The comparison ignores case, so "Shape" matches too.
            return string.Equals(field.Name, "SHAPE", StringComparison.OrdinalIgnoreCase); // Constant, not field expression
        }

        /// <exception cref="GPException"></exception>
        private IField GetShapeField(IField field, ISpatialReference inputSpatialReference, ISpatialReference outputSpatialReference, 
            IOutputHasZ outputHasZ, IESSpatialGrid1 esSpatialGrid1, IESSpatialGrid2 esSpatialGrid2, IESSpatialGrid3 esSpatialGrid3)
        {
            // returnField is the same object as field, so the geometry definition is set on the
            // field taken from the description, not on a copy.
            IField returnField = field;
            IFieldEdit shapeFieldEdit = returnField as IFieldEdit;
            shapeFieldEdit.GeometryDef = GetGeometryDef(inputSpatialReference,outputSpatialReference,outputHasZ,
                esSpatialGrid1, esSpatialGrid2, esSpatialGrid3);
            return returnField;
        }

        /// <exception cref="GPException"></exception>
        private IGeometryDef GetGeometryDef(ISpatialReference inputSpatialReference, ISpatialReference outputSpatialReference, IOutputHasZ outputHasZ,
            IESSpatialGrid1 esSpatialGrid1, IESSpatialGrid2 esSpatialGrid2, IESSpatialGrid3 esSpatialGrid3)
        {
            IGeometryDef geometryDef = new GeometryDefClass();
            IGeometryDefEdit geometryDefEdit = geometryDef as IGeometryDefEdit;
            esriGeometryType esriGeometryType = GetGeometryType(outputHasZ);
            geometryDefEdit.GeometryType = esriGeometryType;
            geometryDefEdit.HasZ = outputHasZ.HasZ;
            geometryDefEdit.HasM = false; // Constant, not measure expression
            // If the input reference is known and the output one is unknown, the input's reference
            // is used; in every other case, including both unknown, the output's is used.
            geometryDefEdit.SpatialReference = GetSpatialReference(inputSpatialReference, outputSpatialReference);
            // Three grid levels are declared, and each takes its size from the matching grid
            // parameter below.
            geometryDefEdit.GridCount = 3; // Constant, not number of feature class grids expression
            // Each size is set in its own try block so the message names the index and parameter
            // the geometry definition rejected.
            try
            {
                geometryDefEdit.set_GridSize(0, esSpatialGrid1.Value); // Constant, not grid number expression
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Error, "Invalid Output Feature Class. Unable To Set Grid Size On Geometry Def Edit. index = 0"
                    + ObjectToString.GetNewline() + "esSpatialGrid1: " + ObjectToString.GetToString(esSpatialGrid1), comException);
            }
            try
            {
                geometryDefEdit.set_GridSize(1, esSpatialGrid2.Value); // Constant, not grid number expression
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Error, "Invalid Output Feature Class. Unable To Set Grid Size On Geometry Def Edit. index = 1"
                    + ObjectToString.GetNewline() + "esSpatialGrid2: " + ObjectToString.GetToString(esSpatialGrid2), comException);
            }
            try
            {
                geometryDefEdit.set_GridSize(2, esSpatialGrid3.Value); // Constant, not grid number expression
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Error, "Invalid Output Feature Class. Unable To Set Grid Size On Geometry Def Edit. index = 2"
                    + ObjectToString.GetNewline() + "esSpatialGrid3: " + ObjectToString.GetToString(esSpatialGrid3), comException);
            }
            return geometryDef;
        }

        private ESRI.ArcGIS.Geometry.ISpatialReference GetSpatialReference(ISpatialReference inputSpatialReference, ISpatialReference outputSpatialReference)
        {
            if (!inputSpatialReference.IsUnknown && outputSpatialReference.IsUnknown)
            {
                return inputSpatialReference.SpatialReference;
            }
            return outputSpatialReference.SpatialReference;
        }

        private esriGeometryType GetGeometryType(IOutputHasZ outputHasZ)
        {
            if (!outputHasZ.HasZ)
            {
                // Without Z the class stores polygons; with Z it stores multipatches, so HasZ
                // decides both the geometry type and the Z flag.
                return esriGeometryType.esriGeometryPolygon;
            }
            return esriGeometryType.esriGeometryMultiPatch;
        }

        private Dictionary<string, esriFieldType> GetFieldsDictionary()
        {
            // Nine attribute fields in all; Pt_Spacing is the field that GetMinAvgPtSpc later
            // reads back.
            Dictionary<string, esriFieldType> dictionary = new Dictionary<string, esriFieldType>();
            // these Add method entries must be in the same order as used with a DataStatistics object
            dictionary.Add("FileName", esriFieldType.esriFieldTypeString); // Constants, not field expressions
            dictionary.Add("Pt_Count", esriFieldType.esriFieldTypeDouble);
            dictionary.Add("Pt_Spacing", esriFieldType.esriFieldTypeDouble);
            dictionary.Add("X_Min", esriFieldType.esriFieldTypeDouble);
            dictionary.Add("X_Max", esriFieldType.esriFieldTypeDouble);
            dictionary.Add("Y_Min", esriFieldType.esriFieldTypeDouble);
            dictionary.Add("Y_Max", esriFieldType.esriFieldTypeDouble);
            dictionary.Add("Z_Min", esriFieldType.esriFieldTypeDouble);
            dictionary.Add("Z_Max", esriFieldType.esriFieldTypeDouble);
            return dictionary;
        }

        private IField GetField(System.Collections.DictionaryEntry dictionaryEntry)
        {
            // Only name and type are set; every other field property keeps its FieldClass default.
            IField field = new FieldClass();
            IFieldEdit fieldEdit = field as IFieldEdit;
            fieldEdit.Name = dictionaryEntry.Key as string;
            fieldEdit.Type = (esriFieldType)dictionaryEntry.Value;
            return field;
        }
        
        private bool IsFeatureClassInFeatureDataset(IFeatureClassName featureClassName)
        {
            // A non-null FeatureDatasetName means the parsed catalog path runs through a feature
            // dataset.
            return !(featureClassName.FeatureDatasetName == null);
        }
        
        /// <exception cref="GPException"></exception>
        private IFeatureClass GetFeatureClassFromFeatureDataset(IFeatureClassName featureClassName, string featureClassNameAsText,
            IFields fields, IFeatureClassDescription featureClassDescription, IObjectClassDescription objectClassDescription, 
            esriFeatureType featureType, IESConfigKeyword esConfigKeyword)
        {
            IFeatureClass featureClass;
            IDatasetName datasetName = featureClassName.FeatureDatasetName;
            IName name = datasetName as IName;
            // The fields are checked against the dataset's workspace, and the checker's corrected
            // set, not the original, is what CreateFeatureClass receives.
            IFields fixedFields = GetFixedFieldsFromFeatureDataset(name, fields);
            object obj = name.Open();
            IFeatureDataset featureDataset = obj as IFeatureDataset;
            try
            {
                // The class IDs come from the object-class description and the shape field name
                // from the feature-class description, so the new class matches the required fields
                // built from that same description.
                featureClass = featureDataset.CreateFeatureClass(featureClassNameAsText, fixedFields,
                    objectClassDescription.InstanceCLSID, objectClassDescription.ClassExtensionCLSID,
                    featureType, featureClassDescription.ShapeFieldName, esConfigKeyword.Value);
            }
            catch (COMException comException)
            {
                // Any COM failure becomes a GPException whose message lists every creation
                // argument, to help find which one was refused.
                throw new GPException(GPExceptionSeverity.Error, "Invalid Output Feature Class. Unable To Create Feature Class In Feature Dataset."
                    + ObjectToString.GetNewline() + "featureDataset: " + ObjectToString.GetToString(featureDataset)
                    + "featureClassNameAsText: " + ObjectToString.GetToString(featureClassNameAsText)
                    + "fixedFields: " + ObjectToString.GetToString(fixedFields)
                    + "objectClassDescription: " + ObjectToString.GetToString(objectClassDescription)
                    + "featureType: " + ObjectToString.GetToString(featureType)
                    + "featureClassDescription: " + ObjectToString.GetToString(featureClassDescription)
                    + "esConfigKeyword: " + ObjectToString.GetToString(esConfigKeyword), comException);
            }
            return featureClass;
        }

        private IFields GetFixedFieldsFromFeatureDataset(IName name, IFields fields)
        {
            IFields fixedFields;
            object obj = name.Open();
            IFeatureDataset featureDataset = obj as IFeatureDataset;
            IWorkspace workspace = featureDataset.Workspace;
            IFieldChecker fieldChecker = new FieldCheckerClass();
            fieldChecker.ValidateWorkspace = workspace;
            IEnumFieldError enumFieldError;
            // The checker writes the problems it found to enumFieldError and returns in
            // fixedFields a copy of the fields with names or types adjusted to suit the workspace.
            fieldChecker.Validate(fields, out enumFieldError, out fixedFields);
            return fixedFields;
        }

        /// <exception cref="GPException"></exception>
        private IFeatureClass GetFeatureClassFromFeatureWorkspace(IFeatureClassName featureClassName, string featureClassNameAsText,
            IFields fields, IFeatureClassDescription featureClassDescription, IObjectClassDescription objectClassDescription, 
            esriFeatureType featureType, IESConfigKeyword esConfigKeyword)
        {
            IFeatureClass featureClass;
            IDatasetName datasetName = featureClassName as IDatasetName;
            // Outside a feature dataset, the class is created at the workspace level named in the
            // parsed path.
            IWorkspaceName workspaceName = datasetName.WorkspaceName;
            IName name = workspaceName as IName;
            // The same field check as the feature-dataset route, made against the target workspace
            // itself.
            IFields fixedFields = GetFixedFieldsFromFeatureWorkspace(name, fields);
            object obj = name.Open();
            IWorkspace workspace = obj as IWorkspace;
            IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
            try
            {
                featureClass = featureWorkspace.CreateFeatureClass(featureClassNameAsText, fixedFields,
                    objectClassDescription.InstanceCLSID, objectClassDescription.ClassExtensionCLSID,
                    featureType, featureClassDescription.ShapeFieldName, esConfigKeyword.Value);
            }
            catch (COMException comException)
            {
                // As in the feature-dataset route, the message carries every creation argument
                // alongside the original COM exception.
                throw new GPException(GPExceptionSeverity.Error, "Invalid Output Feature Class. Unable To Create Feature Class In Feature Workspace."
                    + ObjectToString.GetNewline() + "featureWorkspace: " + ObjectToString.GetToString(featureWorkspace)
                    + "featureClassNameAsText: " + ObjectToString.GetToString(featureClassNameAsText)
                    + "fixedFields: " + ObjectToString.GetToString(fixedFields)
                    + "objectClassDescription: " + ObjectToString.GetToString(objectClassDescription)
                    + "featureType: " + ObjectToString.GetToString(featureType)
                    + "featureClassDescription: " + ObjectToString.GetToString(featureClassDescription)
                    + "esConfigKeyword: " + ObjectToString.GetToString(esConfigKeyword), comException);
            }
            return featureClass;
        }

        private IFields GetFixedFieldsFromFeatureWorkspace(IName name, IFields fields)
        {
            IFields fixedFields;
            object obj = name.Open();
            IWorkspace workspace = obj as IWorkspace;
            IFieldChecker fieldChecker = new FieldCheckerClass();
            fieldChecker.ValidateWorkspace = workspace;
            IEnumFieldError enumFieldError;
            fieldChecker.Validate(fields, out enumFieldError, out fixedFields);
            return fixedFields;
        }
    }
}
