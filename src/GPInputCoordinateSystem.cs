/*
 * Resolves the spatial reference for an import from an optional tool parameter, falling back to
 * the coordinate system stored in the first input file. GetGPParameterEdit describes the
 * parameter, and SetGPParameterIndex records its position in a static field shared by all
 * instances. The constructor reads the value at that position. Whichever reference is chosen then
 * has its domain, resolution and tolerance reset to defaults before SpatialReference exposes it.
 */
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using LizardTech.LidarSDK;

namespace MG4ArcGIS
{
    /// <summary>
    /// GP input coordinate system.
    /// </summary>
    public class GPInputCoordinateSystem : IGPInputCoordinateSystem, ICoordinateSystem
    {
        /// <summary>
        /// Parameter index.
        /// </summary>
        private static int _parameterIndex;

        /// <summary>
        /// Spatial reference.
        /// </summary>
        private ESRI.ArcGIS.Geometry.ISpatialReference _spatialReference;

        /// <summary>
        /// Initializes an instance of the GPInputCoordinateSystem class.
        /// </summary>
        /// <param name="parameterValueArray">Parameter value array.</param>
        public GPInputCoordinateSystem(IParameterValueArray parameterValueArray, IInputFile firstInput)
        {
            // Reads the slot recorded by SetGPParameterIndex, which is 0 if that was never called,
            // so the index must be set before any instance is built.
            IGPValue gpValue = parameterValueArray.GetGPValue(_parameterIndex);
            _spatialReference = GetSpatialReference(gpValue, firstInput);
        }

        /// <summary>
        /// Get GP parameter edit.
        /// </summary>
        /// <returns>IGPParameterEdit.</returns>
        static public IGPParameterEdit GetGPParameterEdit()
        {
            IGPParameterEdit gpParameterEdit = new GPParameterClass();
            IGPDataType gpDataType = new GPSpatialReferenceTypeClass();
            IGPValue gpValue = new GPSpatialReferenceClass();
            gpParameterEdit.Name = "in_input_coordinate_system";
            gpParameterEdit.DisplayName = "Input Coordinate System";
            gpParameterEdit.DataType = gpDataType;
            gpParameterEdit.Value = gpValue;
            gpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
            // Optional, so an empty value is allowed and sends GetSpatialReference to the input
            // file's own coordinate system.
            gpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
            return gpParameterEdit;
        }

        /// <summary>
        /// Set GP parameter index.
        /// </summary>
        /// <param name="index">Index.</param>
        static public void SetGPParameterIndex(int index)
        {
            _parameterIndex = index;
        }

        /// <summary>
        /// Spatial reference.
        /// </summary>
        public ESRI.ArcGIS.Geometry.ISpatialReference SpatialReference
        {
            get { return _spatialReference; }
        }

        /// <summary>
        /// Get spatial reference.
        /// </summary>
        /// <param name="gpValue">GP value.</param>
        /// <returns>Spatial reference.</returns>
        private ESRI.ArcGIS.Geometry.ISpatialReference GetSpatialReference(IGPValue gpValue, IInputFile firstInput)
        {
   
            ESRI.ArcGIS.Geometry.ISpatialReference spatialReference;


            IGPSpatialReference gpSpatialReference = gpValue as IGPSpatialReference;

            // An empty parameter leaves SpatialReference null, and only then is the first input
            // file opened to look for embedded well-known text.
            if (gpSpatialReference.SpatialReference == null)
            {
                MG4PointReader reader = new MG4PointReader();
                // Only the first input is read here, so later input files have no effect on the
                // chosen reference.
                reader.init(firstInput.Path);
                string wellKnownText = reader.getWKT();

                // When the file holds no well-known text, the result is an unknown coordinate
                // system instead of a failure.
                if (wellKnownText == null)
                {
                    spatialReference = GetUnknownSpatialReference();
                }
                else
                {
                    int pceCode = 0;
                    ISpatialReferenceFactory spatialReferenceFactory = new SpatialReferenceEnvironmentClass();
                    // Converts the well-known text into an ArcGIS spatial reference; the second
                    // out value is not used afterwards.
                    spatialReferenceFactory.CreateESRISpatialReference(
                        wellKnownText,
                        out spatialReference,
                        out pceCode);
                }
            }
            else
            {
                spatialReference = gpSpatialReference.SpatialReference;
            }

            // Runs for every branch, including a reference the user supplied: ConstructFromHorizon
            // sets the XY domain from the coordinate system's horizon, and the next two calls set
            // default XY and Z resolution.
            ISpatialReferenceResolution spatialReferenceResolution = spatialReference as ISpatialReferenceResolution;
            spatialReferenceResolution.ConstructFromHorizon();
            spatialReferenceResolution.SetDefaultXYResolution();
            spatialReferenceResolution.SetDefaultZResolution();

            // Tolerances are reset through the same object, seen through its tolerance interface,
            // after the resolutions have been set.
            ISpatialReferenceTolerance spatialReferenceTolerance = spatialReferenceResolution as ISpatialReferenceTolerance;
            spatialReferenceTolerance.SetDefaultXYTolerance();
            spatialReferenceTolerance.SetDefaultZTolerance();

            return spatialReference;
        }

        /// <summary>
        /// Get unknown spatial reference.
        /// </summary>
        /// <returns>Spatial reference.</returns>
        private ESRI.ArcGIS.Geometry.ISpatialReference GetUnknownSpatialReference()
        {
            ESRI.ArcGIS.Geometry.ISpatialReference spatialReference;
            // Returned when the file has no well-known text, and the caller then applies default
            // resolution and tolerance to it like any other reference.
            IUnknownCoordinateSystem unknownCoordinateSystem = new UnknownCoordinateSystemClass();
        
            spatialReference = unknownCoordinateSystem;
            return spatialReference;
        }
    }
}
