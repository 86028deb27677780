/*
 * A geoprocessing tool that writes one feature per input point file into an output feature class
 * and reports the smallest average point spacing. Building the ordered parameter list during
 * construction also stores each parameter class's static index, which those classes later use to
 * read their values. Execute checks out a license, runs ExecuteLicensed and then releases the
 * license. ExecuteLicensed wraps the framework objects, reads every parameter, and builds the
 * output feature class and cursor. It then inserts one feature buffer per input file and finally
 * sets the derived spacing output.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;

namespace MG4ArcGIS
{
    /** MrSID Point File Information Geoprocessing Function */
    public sealed class GPPointFileInfoFunction: IGPFunction
    {
        private IGPUtilities _gpUtilities;
        private string _helpfilepath;
        private IArray _parameterInfo;
        private IName _fullName;
        private string _name = "MrSIDPointFileInfo";
        private string _displayName = "MrSID Point File Information";
        private string _metadatafile = "MrSIDPointFileInfo.xml";

        public GPPointFileInfoFunction() 
        {
            _gpUtilities = new GPUtilitiesClass();
            // GetParameterInfo must run before any parameter class is constructed, because it is
            // the step that sets their static indices.
            _parameterInfo = GetParameterInfo();
            _fullName = GetFullName();
            _helpfilepath = GPFunctionFactory.GetHelpFile();
        }

        public string Name {
            get {
                return _name;
            }
        }

        public string DisplayName {
            get {
                return _displayName;
            }
        }

        public IArray ParameterInfo {
            get {
                return _parameterInfo;
            }
        }

        public IName FullName {
            get {
                return _fullName;
            }
        }

        public object GetRenderer(IGPParameter gpParameter) {
            return null;
        }

        public int HelpContext {
            get {
                return 0;
            }
        }

        public string HelpFile {
            get {
                return _helpfilepath;
            }
        }

        public bool IsLicensed() 
        {
            bool isLicensed;

            // Creating a LicenseManager looks up an available product, and LicensedProducts throws
            // a GPException when none is found. This method therefore either returns true or
            // throws; it does not return false.
            ILicenseManager licenseManager = new LicenseManager();

            isLicensed = licenseManager.IsLicensed;

            return isLicensed;
        }

        public string MetadataFile {
            get {
                return _metadatafile;
            }
        }

        public UID DialogCLSID {
            get {
                // No special dialog, so this returns null
                return null;
            }
        }

        private IName GetFullName() 
        {
            IName fullName;

            IGPFunctionFactory gpFunctionFactory = new GPFunctionFactory();

            // The function is looked up by _name, so _name must match the name under which the
            // factory lists this tool.
            IGPName functionName = gpFunctionFactory.GetFunctionName(_name);

            fullName = functionName as IName;

            return fullName;
        }

        private IArray GetParameterInfo() 
        {
            IArray parameterInfo = new ESRI.ArcGIS.esriSystem.ArrayClass();

            // An entry's position in this array is its parameter index: input files 0, output
            // feature class 1, file format 2, coordinate system 3, geometry dimensions 4, spacing
            // 5. Each Add is followed by storing the current index and then incrementing it, so
            // reordering these pairs changes which value each class reads.
            int parameterIndex = 0;

            parameterInfo.Add(GPInputFiles.GetGPParameterEdit());
            GPInputFiles.SetGPParameterIndex(parameterIndex++);
            parameterInfo.Add(GPOutputFeatureClass.GetGPParameterEdit());
            GPOutputFeatureClass.SetGPParameterIndex(parameterIndex++);
            parameterInfo.Add(GPInputFileFormat.GetGPParameterEdit());
            GPInputFileFormat.SetGPParameterIndex(parameterIndex++);
            parameterInfo.Add(GPInputCoordinateSystem.GetGPParameterEdit());
            GPInputCoordinateSystem.SetGPParameterIndex(parameterIndex++);
            parameterInfo.Add(GPOutputGeometryDimensions.GetGPParameterEdit());
            GPOutputGeometryDimensions.SetGPParameterIndex(parameterIndex++);
            parameterInfo.Add(GPOutputMinAvgPtSpc.GetGPParameterEdit());
            GPOutputMinAvgPtSpc.SetGPParameterIndex(parameterIndex++);

            return parameterInfo;
        }

        public ESRI.ArcGIS.Geodatabase.IGPMessages Validate(IArray _parameterValueArray, bool _updateValues, ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager _gpEnvironmentManager) 
        {
            // Validation is delegated to the framework's internal validation, which checks the
            // values against the parameter definitions built in the constructor.
            ESRI.ArcGIS.Geodatabase.IGPMessages gpMessages = _gpUtilities.InternalValidate(_parameterInfo, _parameterValueArray, _updateValues, true, _gpEnvironmentManager);

            return gpMessages;
        }

        public void Execute(IArray _parameterValueArray, ESRI.ArcGIS.esriSystem.ITrackCancel _trackCancel, ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager _gpEnvironmentManager, ESRI.ArcGIS.Geodatabase.IGPMessages _gpMessages) 
        {
             ILicenseManager licenseManager = new LicenseManager();
             // Checks out the product chosen when the LicenseManager was created; Shutdown below
             // releases it after the run.
             licenseManager.Initialize();

             // Errors raised inside ExecuteLicensed's try block become messages rather than
             // exceptions, so those errors do not skip the Shutdown that follows.
             ExecuteLicensed(_parameterValueArray, _trackCancel, _gpEnvironmentManager, _gpMessages);

            licenseManager.Shutdown();
        }

        /// <summary>
        /// The work that Execute does once licensed: one feature per input file in the output
        /// feature class, then the smallest average point spacing as the derived output.
        /// </summary>
        internal void ExecuteLicensed(IArray _parameterValueArray, ESRI.ArcGIS.esriSystem.ITrackCancel _trackCancel, ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager _gpEnvironmentManager, ESRI.ArcGIS.Geodatabase.IGPMessages _gpMessages)
        {
             IGPMessage gpMessage = _gpMessages as IGPMessage;

             // Nothing runs if the incoming messages already hold an error.
             if (!gpMessage.IsError()) {

                IGPMessages gpMessages = new GPMessages(_gpMessages);
                IOutputFeatureCursor outputFeatureCursor = null;

                try 
                {
                    // These wrap the raw framework objects, and everything below reads parameters
                    // and environment settings through the wrappers.
                    IParameterValueArray parameterValueArray = new ParameterValueArray(_gpUtilities, _parameterValueArray);
                    ITrackCancel trackCancel = new TrackCancel(_trackCancel);
                    IGPEnvironmentManager gpEnvironmentManager = new GPEnvironmentManager(_gpEnvironmentManager);
                
                    GPInputFiles gpInputFiles = new GPInputFiles(parameterValueArray);
                    IGPInputFileFormat gpInputFileFormat = new GPInputFileFormat(parameterValueArray);

                    IInputFileArray inputFileArray = new InputFileArray(gpInputFiles);

                    // The first file is passed to the coordinate-system parameter along with the
                    // parameter values. The same variable is reassigned for each file in the loop
                    // below.
                    IInputFile inputFile = new InputFile(inputFileArray, 0);

                    IGPInputCoordinateSystem gpInputCoordinateSystem = new GPInputCoordinateSystem(parameterValueArray, inputFile);
                    ISpatialReference inputSpatialReference = new SpatialReferenceClass(gpInputCoordinateSystem);

                    IGPOutputGeometryDimensions gpOutputGeometryDimensions = new GPOutputGeometryDimensions(parameterValueArray);
                    IESOutputZFlag esOutputZFlag = new ESOutputZFlag(gpEnvironmentManager);
                    // Whether output geometries carry Z is decided from both the
                    // geometry-dimensions parameter and the environment's output Z flag.
                    IOutputHasZ outputHasZ = new OutputHasZ(gpOutputGeometryDimensions, esOutputZFlag);

                    IESOutputCoordinateSystem esOutputCoordinateSystem = new ESOutputCoordinateSystem(gpEnvironmentManager);
                    ISpatialReference outputSpatialReference = new SpatialReferenceClass(esOutputCoordinateSystem);

                    IESOverwriteOutput esOverwriteOutput = new ESOverwriteOutput(_gpEnvironmentManager);
                    IESConfigKeyword esConfigKeyword = new ESConfigKeyword(gpEnvironmentManager);
                    IESScratchWorkspace esScratchWorkspace = new ESScratchWorkspace(gpEnvironmentManager);
                    IESSpatialGrid1 esSpatialGrid1 = new ESSpatialGrid1(gpEnvironmentManager);
                    IESSpatialGrid2 esSpatialGrid2 = new ESSpatialGrid2(gpEnvironmentManager);
                    IESSpatialGrid3 esSpatialGrid3 = new ESSpatialGrid3(gpEnvironmentManager);
                    // No workspace is passed. The geometry definition comes from the two spatial
                    // references and outputHasZ, and the remaining settings come from the
                    // environment.
                    IGPOutputFeatureClass gpOutputFeatureClass = new GPOutputFeatureClass(parameterValueArray, 
                        null, // gpWorkspace
                        inputSpatialReference, outputSpatialReference, outputHasZ, // geometryDef
                        esOverwriteOutput, esConfigKeyword, esScratchWorkspace, esSpatialGrid1, esSpatialGrid2, esSpatialGrid3);

                    // Assigned to the variable declared outside the try, so the finally block can
                    // dispose the cursor if anything after this point throws.
                    outputFeatureCursor = new OutputFeatureCursor(gpOutputFeatureClass);

                    IESExtent esExtent = new ESExtent(gpEnvironmentManager);

                    for (int i = 0; i < inputFileArray.Length; i++) 
                    {
                        // Cancelling stops before the next file. Files already inserted are still
                        // flushed below, and the spacing output is still set.
                        if (trackCancel.IsCancelPressed) 
                        {
                            trackCancel.Cancel();
                            break;
                        }

                        // A GPException for one file is logged and the loop goes on, so one bad
                        // file does not stop the rest. Other exceptions end the whole run at the
                        // outer catch, and the cursor is still disposed in the finally.
                        try 
                        {
                            inputFile = new InputFile(inputFileArray, i);

                            // The index i starts at 0 and the message shows i + 1, so the second
                            // of three files reads "[2 / 3]".
                            gpMessages.AddInfo("Processing: " + inputFile.Name + " [" + (inputFile.Index + 1) + " / " + inputFileArray.Length + "]");

                            // The ComReleaser releases the buffer's COM objects at the end of this
                            // block, once for each file.
                            using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser()) 
                            {
                                IOutputFeatureBuffer outputFeatureBuffer = new OutputFeatureBuffer(inputFile, gpInputFileFormat, 
                                    inputSpatialReference, outputSpatialReference, outputHasZ, gpOutputFeatureClass, esExtent);

                                comReleaser.ManageLifetime(outputFeatureBuffer);
                                outputFeatureCursor.InsertFeatureBuffer(outputFeatureBuffer);
                            }
                        } 
                        catch (GPException e) 
                        {
                            e.LogException(gpMessages);
                        }
                    }

                    // Flush writes the buffered inserts before disposal. Setting the field to null
                    // stops the finally block from disposing the cursor a second time.
                    outputFeatureCursor.Flush();
                    outputFeatureCursor.Dispose();
                    outputFeatureCursor = null;

                    // Set after the flush, so the reported spacing covers every inserted file.
                    GPOutputMinAvgPtSpc.SetMinAvgPtSpc(parameterValueArray, gpOutputFeatureClass);
                } 
                catch (GPException e) 
                {
                    // A GPException logs itself through LogException; any other exception is
                    // reported as an error holding only its message.
                    e.LogException(gpMessages);
                } 
                catch (System.Exception e) 
                {
                    gpMessages.AddError(e.Message);
                }
                finally
                {
                    // Non-null only when an exception left the cursor undisposed.
                    if (outputFeatureCursor != null)
                        outputFeatureCursor.Dispose();
                }
            }
        }
    }
}
