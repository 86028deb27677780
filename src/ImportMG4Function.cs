/*
 * Defines a geoprocessing tool that reads one or more .sid files and writes their points as
 * multipoint features into a single new feature class. ParameterInfo builds six parameter
 * definitions, and their order is a contract, because Execute reads the values back by position: 0
 * files, 1 output, 2 spacing, 3 class codes, 4 return values, 5 coordinate system. Validate caches
 * those definitions on first call and hands them to the framework's base validation. Execute
 * expands folders into files, creates the output once, and then streams each file's multipoints
 * through LidarMultiPointBuilder into an insert cursor.
 */
#region Imports

using System;
using System.IO;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.DataSourcesFile;

#endregion Imports

namespace MG4ArcGIS
{
    /// <summary>
    /// Implements IGPFunction2. The only state kept across calls is the cached parameter array and
    /// the shared GPUtilities instance.
    /// </summary>
    public class ImportMG4Function : ESRI.ArcGIS.Geoprocessing.IGPFunction2
    {
        /// <summary>
        /// Filled by the constructor from the function factory and returned unchanged by HelpFile.
        /// </summary>
        private string m_helpfilepath = null;
        /// <summary>
        /// FullName uses this name to look the tool up in a new GPFunctionFactory, so it must match
        /// the name the factory knows the tool by.
        /// </summary>
        private string m_ToolName = "MrSIDImport";  //function name            
        private string m_metadatafile = "MrSIDImport.xml";  //metadata file name            

        /// <summary>
        /// Stays null until the first Validate call. After that it holds the definitions that every
        /// later validation checks values against.
        /// </summary>
        private IArray m_Parameters;
        private IGPUtilities m_GPUtilities;

        public ImportMG4Function()
        {
            // The constructor creates the one GPUtilities instance. Validate and Execute both use
            // it for unpacking values, validating and naming the output.
            m_GPUtilities = new GPUtilities();
            m_helpfilepath = GPFunctionFactory.GetHelpFile();
        }


        public string Name
        {
            get { return m_ToolName; }
        }

        public string DisplayName
        {
            get { return "MrSID to Multipoint"; }
        }


        /// <summary>
        /// Each get builds a new array, so callers never share parameter objects. Validate keeps
        /// only the first copy it gets.
        /// </summary>
        public IArray ParameterInfo
        {
            get
            {
                IArray paramArray = new ESRI.ArcGIS.esriSystem.Array();



                IGPParameterEdit3 param = new GPParameterClass();

                // The data type and the initial value are both given a file member type, so the
                // parameter is a list of file data elements. Execute reads each member as text,
                // and any member that is an existing folder is expanded.
                IGPMultiValueType gpMultiType = new GPMultiValueTypeClass();
                IGPMultiValue mval = new GPMultiValueClass();
                gpMultiType.MemberDataType = new DEFileTypeClass();
                mval.MemberDataType = new DEFileTypeClass();
                param.DataType = gpMultiType as IGPDataType;
                param.Value = mval as IGPValue;
                #region properties
                param.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;

                param.DisplayName = "Input MrSID files";
                param.Name = "inputFile";
                param.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                #endregion
                paramArray.Add(param);
                #region output feature class
                //// Set up second parameter 
                IGPParameterEdit3 param2 = new GPParameterClass();
                param2.DataType = new DEFeatureClassType();
                param2.Value = new DEFeatureClassClass();
                #region properties
                param2.Direction = ESRI.ArcGIS.Geoprocessing.esriGPParameterDirection.esriGPParameterDirectionOutput;
                param2.DisplayName = "Output Feature Class";

                param2.Name = "outFeatureClass";
                param2.ParameterType = ESRI.ArcGIS.Geoprocessing.esriGPParameterType.esriGPParameterTypeRequired;

                // The schema tells the framework what the output will look like before Execute
                // runs: simple features with multipoint geometry and the fields below.
                IGPFeatureSchema pParameterSchema = new GPFeatureSchemaClass();


                // Only the field names are set here. Execute later finds "PointCount" by name, so
                // renaming it makes FindField return -1.
                IFieldsEdit theFields = new ESRI.ArcGIS.Geodatabase.FieldsClass();
                IFieldEdit createField = new ESRI.ArcGIS.Geodatabase.FieldClass();
                createField.Name = "Shape";
                theFields.AddField(createField);
                createField = new ESRI.ArcGIS.Geodatabase.FieldClass();
                createField.Name = "ObjectID";
                theFields.AddField(createField);
                createField = new ESRI.ArcGIS.Geodatabase.FieldClass();
                createField.Name = "PointCount";
                theFields.AddField(createField);
                

                // Apply additional fields for schema.
                pParameterSchema.AdditionalFields = theFields;

                pParameterSchema.FeatureType = ESRI.ArcGIS.Geodatabase.esriFeatureType.esriFTSimple;
                pParameterSchema.GeometryType = ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryMultipoint;


                param2.Schema = pParameterSchema as IGPSchema;

                #endregion
                paramArray.Add(param2);
                #endregion

                #region input average point spacing
                param = new GPParameterClass();
                param.DataType = new GPDoubleType();
                param.Value = new GPDouble();
                param.Direction = ESRI.ArcGIS.Geoprocessing.esriGPParameterDirection.esriGPParameterDirectionInput;
                param.DisplayName = "Average Point Spacing";
                param.Name = "averagepointspacing";
                // The domain requires a spacing strictly greater than 0 because the low limit is
                // excluded. For example, 0 fails validation and 0.5 passes. Execute passes the
                // value unchanged to the builder.
                IGPNumericDomain pNumericDomain = new GPNumericDomainClass();
                pNumericDomain.LowLimit = 0;
                pNumericDomain.LowLimitInclusive = false;
                param.Domain = pNumericDomain as IGPDomain;
                param.ParameterType = ESRI.ArcGIS.Geoprocessing.esriGPParameterType.esriGPParameterTypeRequired;
                paramArray.Add(param);
                #endregion

                #region input class codes
                // An optional list of long integers. Execute passes the whole multi-value to the
                // builder as-is, even when it is empty.
                param = new GPParameterClass();

                IGPMultiValueType gpMultiTypeClassCodes = new GPMultiValueTypeClass();
                IGPMultiValue multiClassCodes = new GPMultiValueClass();
                gpMultiTypeClassCodes.MemberDataType = new GPLongType();
                multiClassCodes.MemberDataType = new GPLongType();
                param.DataType = gpMultiTypeClassCodes as IGPDataType;
                param.Value = multiClassCodes as IGPValue;


                param.Direction = ESRI.ArcGIS.Geoprocessing.esriGPParameterDirection.esriGPParameterDirectionInput;
                param.DisplayName = "Input Class Codes";
                param.Name = "classcode";

                param.ParameterType = ESRI.ArcGIS.Geoprocessing.esriGPParameterType.esriGPParameterTypeOptional;
                paramArray.Add(param);
                #endregion
                #region input return values
                // There are ten coded values. The first one, ANY_RETURNS, becomes the default
                // value at the end of this region.
                IGPCodedValueDomain returnStringCodedValueDomain = new GPCodedValueDomainClass();
                
                returnStringCodedValueDomain.AddStringCode("ANY_RETURNS", "ANY_RETURNS");
                returnStringCodedValueDomain.AddStringCode("1", "1");
                returnStringCodedValueDomain.AddStringCode("2", "2");
                returnStringCodedValueDomain.AddStringCode("3", "3");
                returnStringCodedValueDomain.AddStringCode("4", "4");
                returnStringCodedValueDomain.AddStringCode("5", "5");
                returnStringCodedValueDomain.AddStringCode("6", "6");
                returnStringCodedValueDomain.AddStringCode("7", "7");
                returnStringCodedValueDomain.AddStringCode("8", "8");
                returnStringCodedValueDomain.AddStringCode("LAST_RETURNS", "LAST_RETURNS");

                param = new GPParameterClass();
                // The coded domain limits each member of the multi-value to the ten strings added
                // above.
                param.Domain = returnStringCodedValueDomain as IGPDomain;
                
                IGPMultiValueType gpMultiTypeReturn = new GPMultiValueTypeClass();
                IGPMultiValue multiReturn = new GPMultiValueClass();
                gpMultiTypeReturn.MemberDataType = new GPStringType();
                multiReturn.MemberDataType = new GPStringType();
                param.DataType = gpMultiTypeReturn as IGPDataType;
                param.Value = multiReturn as IGPValue;

               

                param.Direction = ESRI.ArcGIS.Geoprocessing.esriGPParameterDirection.esriGPParameterDirectionInput;
                param.DisplayName = "Input Return Values";
                param.Name = "returnstring";
                
                UID gXCLSID = new UIDClass();
                // This value is used exactly as given. It only sets which control class edits this
                // parameter.
                gXCLSID.Value = "{38C34610-C7F7-11D5-A693-0008C711C8C1}";


                
                param.ControlCLSID = gXCLSID;

                param.ParameterType = ESRI.ArcGIS.Geoprocessing.esriGPParameterType.esriGPParameterTypeOptional;
                paramArray.Add(param);

                // get_Element(Count-1) is the parameter that was just added (index 4), so this
                // line must follow the Add. Its value text is set to the first coded value, which
                // makes ANY_RETURNS the default.
                IGPValue val = m_GPUtilities.UnpackGPValue(paramArray.get_Element(paramArray.Count-1));
                val.SetAsText(returnStringCodedValueDomain.get_Value(0).GetAsText());

                #endregion
                #region coordinate reference system
                // Optional. Execute creates the output with this parameter's SpatialReference,
                // which may be null when the parameter is left empty.
                param = new GPParameterClass();

                param.DataType = new GPCoordinateSystemType();
                param.Value = new GPCoordinateSystem();
            

                param.Direction = ESRI.ArcGIS.Geoprocessing.esriGPParameterDirection.esriGPParameterDirectionInput;
                param.DisplayName = "Input Coordinate System";
                param.Name = "crs";
                 
                param.ParameterType = ESRI.ArcGIS.Geoprocessing.esriGPParameterType.esriGPParameterTypeOptional;
                paramArray.Add(param);
                #endregion
                return paramArray;
            }
        }

        /// <summary>
        /// Runs in this order: cache the definitions, apply UpdateParameters when updateValues is
        /// set, run the framework's InternalValidate, then call UpdateMessages. The messages that
        /// come back are what the framework reports.
        /// </summary>
        public ESRI.ArcGIS.Geodatabase.IGPMessages Validate(IArray paramvalues, bool updateValues, ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager envMgr)
        {
            if (m_Parameters == null)
                m_Parameters = this.ParameterInfo;

            if (updateValues)
                UpdateParameters(paramvalues, envMgr);

            ESRI.ArcGIS.Geodatabase.IGPMessages messages = m_GPUtilities.InternalValidate(m_Parameters, paramvalues, updateValues, true, envMgr);  //base validate

            UpdateMessages(paramvalues, envMgr, messages);
            return messages;
        }

        /// <summary>
        /// Does nothing, so an updateValues call changes no values.
        /// </summary>
        public void UpdateParameters(IArray paramvalues, ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager pEnvMgr)
        {
           
        }


        /// <summary>
        /// Reads the error state of the messages but adds nothing, so the base validation messages
        /// go out unchanged.
        /// </summary>
        public void UpdateMessages(IArray paramvalues, ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager pEnvMgr, ESRI.ArcGIS.Geodatabase.IGPMessages Messages)
        {

            IGPMessage pMessage = Messages as IGPMessage;

            Boolean bIsError = pMessage.IsError();
        }
        /// <summary>
        /// Imports each input file, in order, into one output multipoint feature class: a feature
        /// per tile that holds a point, with its point count. A GPException for one file is logged
        /// and the next file goes on; any other exception ends the run with an error message.
        /// </summary>
        public void Execute(IArray paramvalues, ESRI.ArcGIS.esriSystem.ITrackCancel trackcancel, ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager envMgr, ESRI.ArcGIS.Geodatabase.IGPMessages message)
        {
            // Every info and error message in this run goes through this wrapper around the
            // framework's message object.
            IGPMessages gpMessages = new GPMessages(message);

            try
            {
                ITrackCancel trackCancel = new TrackCancel(trackcancel);

                // The indexes 0 to 5 must match the order in which ParameterInfo adds the
                // parameters. Reordering either side makes these casts yield null or the wrong
                // value.
                IGPMultiValue inputFiles = m_GPUtilities.UnpackGPValue(paramvalues.get_Element(0)) as IGPMultiValue;
                IDataElement outputFeatureClass = m_GPUtilities.UnpackGPValue(paramvalues.get_Element(1)) as IDataElement;
                IGPDouble spacing = m_GPUtilities.UnpackGPValue(paramvalues.get_Element(2)) as IGPDouble;
                IGPMultiValue classCodes = m_GPUtilities.UnpackGPValue(paramvalues.get_Element(3)) as IGPMultiValue;
                IGPMultiValue returnValues = m_GPUtilities.UnpackGPValue(paramvalues.get_Element(4)) as IGPMultiValue;
                IGPCoordinateSystem coordinateSystem = m_GPUtilities.UnpackGPValue(paramvalues.get_Element(5)) as IGPCoordinateSystem;

                // The output is created once, and the multipoints of every file go into it; an
                // empty coordinate system gives a null spatial reference.
                IFeatureClassName featureClassName = m_GPUtilities.CreateFeatureClassName(outputFeatureClass.CatalogPath) as IFeatureClassName;
                IFeatureClass outFeatureClass = LidarMultiPointBuilder.CreateFeatureClassFromFCName(outputFeatureClass.Name, featureClassName, coordinateSystem.SpatialReference);
                // Looked up once and reused for every feature buffer in every file.
                int pointCountIndex = outFeatureClass.Fields.FindField("PointCount");

                // An input that names a folder stands for the MrSID files in it.
                List<string> files = new List<string>();
                // Folders are expanded to the .sid files directly inside them. Any other entry is
                // added unchecked, so a bad path fails later inside the try block for that file.
                for (int i = 0; i < inputFiles.Count; i++)
                {
                    string input = inputFiles.get_Value(i).GetAsText();
                    if (Directory.Exists(input))
                        GetFilesFromFolder(input, ref files);
                    else
                        files.Add(input);
                }

                // Files are processed in list order: entries in the order given, and each folder's
                // files where that folder stood.
                foreach (string file in files)
                {
                    // Cancelling stops before the next file; the files already imported stay.
                    if (trackCancel.IsCancelPressed)
                    {
                        trackCancel.Cancel();
                        break;
                    }

                    try
                    {
                        // A new builder is made for each file. Its constructor runs inside the
                        // per-file try, so a GPException it throws skips only that file.
                        LidarMultiPointBuilder builder = new LidarMultiPointBuilder(file, outFeatureClass, spacing.Value, classCodes, returnValues, true);
                        long pointsWritten = 0;
                        // The insert cursor is released after each file, even when the file fails.
                        using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
                        {
                            // Insert(true) gives a buffering insert cursor. Features may sit in
                            // its buffer until the Flush after the loop, so Flush has to run
                            // before the ComReleaser disposes the cursor.
                            IFeatureCursor featureCursor = outFeatureClass.Insert(true);
                            comReleaser.ManageLifetime(featureCursor);
                            ESRI.ArcGIS.Geometry.MultipointClass multipoint;
                            // The builder returns null once the file has no more multipoints,
                            // which ends the loop.
                            while ((multipoint = builder.GetNextMultipointClass()) != null)
                            {
                                // A tile whose points were all filtered out adds no feature.
                                if (multipoint.PointCount == 0)
                                    continue;
                                IFeatureBuffer featureBuffer = outFeatureClass.CreateFeatureBuffer();
                                featureBuffer.Shape = multipoint;
                                // The feature stores its own point count. For example, a tile of
                                // 1200 points gets PointCount 1200 and adds 1200 to pointsWritten.
                                featureBuffer.set_Value(pointCountIndex, multipoint.PointCount);
                                featureCursor.InsertFeature(featureBuffer);
                                pointsWritten += multipoint.PointCount;
                            }
                            featureCursor.Flush();
                        }

                        // Shows the builder's own count of points read next to the sum of points
                        // actually inserted for this file.
                        gpMessages.AddInfo("Imported: " + Path.GetFileName(file) + " [" + builder.PointsRead + " points read, " + pointsWritten + " points written]");
                    }
                    catch (GPException e)
                    {
                        // Logs the failure and moves on. Features from this file that were already
                        // flushed stay in the output.
                        e.LogException(gpMessages);
                    }
                }
            }
            catch (GPException e)
            {
                // A GPException raised during setup ends the run here: that covers unpacking,
                // creating the output and expanding folders.
                e.LogException(gpMessages);
            }
            catch (System.Exception e)
            {
                // Any other exception ends the whole run, including ones thrown while importing a
                // file, and only its message is reported.
                gpMessages.AddError(e.Message);
            }
        }

        /// <summary>
        /// Gets a list of MrSID files in a specified folder.
        /// </summary>
        private void GetFilesFromFolder(string foldername, ref List<string> filelist) 
        {
            //Get all MrSID files within parent folder
            DirectoryInfo objSearchFolder = new DirectoryInfo(foldername);
            
            // Searches only the top level of the folder, not its subfolders. Under .NET pattern
            // rules, a three-letter extension pattern such as *.sid also matches longer extensions
            // that begin with "sid".
            FileInfo[] filelevel = objSearchFolder.GetFiles("*.sid");
            foreach (FileInfo file in filelevel)
            {
                filelist.Add(file.FullName);
            }

        }

        public ESRI.ArcGIS.esriSystem.IName FullName
        {
            get
            {
                IGPFunctionFactory functionFact = new GPFunctionFactory();

                // Builds a new factory on every call and returns the name registered under
                // m_ToolName.
                return (IName)functionFact.GetFunctionName(m_ToolName);
            }
        }

        public object GetRenderer(ESRI.ArcGIS.Geoprocessing.IGPParameter pParam)
        {
            // Returning null leaves parameter rendering to the framework.
            return null;
        }

        public int HelpContext
        {
            get { return 0; }
        }

        public string HelpFile
        {
            get { return m_helpfilepath; }
        }

        public bool IsLicensed()
        {
            // No license check is made, so the tool always reports itself as licensed.
            return true;
        }

        public string MetadataFile
        {
            get { return m_metadatafile; }
        }

        public UID DialogCLSID
        {
            // A null dialog CLSID leaves the framework to show its default tool dialog.
            get { return null; }
        }
    }
}
