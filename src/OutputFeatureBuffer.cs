/*
 * Builds one feature buffer that summarises a point-cloud file as a footprint shape plus attribute
 * fields. The constructor runs a fixed pipeline: it picks a terrain importer by input format and
 * loads the file, then reads the point count and data extent and checks the extent against an
 * optional processing extent. Next it derives the footprint, either a 2D polygon or an extruded 3D
 * shape, and projects it when both references are known. Finally it computes average point spacing
 * and fills a buffer created from the output feature class. Each step throws a GPException on
 * failure, usually wrapping the COMException, so a bad file stops construction before any buffer
 * is stored.
 */
using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GeoDatabaseExtensions;

namespace MG4ArcGIS
{
    public class OutputFeatureBuffer : IOutputFeatureBuffer
    {
        /// <summary>
        /// Assigned once, as the last step of the constructor, and exposed read-only through
        /// FeatureBuffer.
        /// </summary>
        private IFeatureBuffer _featureBuffer;

        /// <summary>
        /// The order is needed: the envelope is validated before its bounds are read, the geometry
        /// is built from the validated envelope, and spacing needs both the point count and the
        /// envelope's area. The buffer is filled last, so every value it stores has already passed
        /// its check.
        /// </summary>
        public OutputFeatureBuffer(IInputFile inputFile, IGPInputFileFormat gpInputFileFormat, ISpatialReference inputSpatialReference, ISpatialReference outputSpatialReference, IOutputHasZ outputHasZ, IGPOutputFeatureClass gpOutputFeatureClass, IESExtent esExtent)
        {
            ITerrainDataImporter terrainDataImporter = GetTerrainDataImporter(gpInputFileFormat, inputFile);
            double pointCount = GetPointCount(terrainDataImporter);
            // The extent is requested in the input reference, or in the output reference when the
            // input is unknown; see GetEnvelope.
            IEnvelope envelope = GetEnvelope(terrainDataImporter, inputSpatialReference, outputSpatialReference);
            ValidateEnvelope(envelope, esExtent);
            // These bounds come from the unprojected envelope, so the X, Y and Z fields hold the
            // importer's coordinates even when the shape built below is projected into the output
            // reference.
            double xMin = GetXMin(envelope);
            double xMax = GetXMax(envelope);
            double yMin = GetYMin(envelope);
            double yMax = GetYMax(envelope);
            double zMin = GetZMin(envelope);
            double zMax = GetZMax(envelope);
            IGeometry geometry = GetGeometry(envelope, outputHasZ, inputSpatialReference, outputSpatialReference);
            ValidateGeometry(geometry);
            // Spacing is also taken from the unprojected envelope's area, in the units of the
            // reference the extent was requested in.
            double averagePointSpacing = GetAveragePointSpacing(envelope, pointCount);
            ValidateAveragePointSpacing(averagePointSpacing);
            _featureBuffer = GetFeatureBuffer(gpOutputFeatureClass, geometry, inputFile, pointCount, averagePointSpacing, xMin, xMax, yMin, yMax, zMin, zMax);
        }

        public IFeatureBuffer FeatureBuffer
        {
            get { return _featureBuffer; }
        }

        #region TerrainDataImporter
        /// <summary>
        /// Maps the format keyword to an importer. The switch compares strings case-sensitively,
        /// and any other keyword is raised with Error severity, while the failures in the rest of
        /// this class use Warn.
        /// </summary>
        private ITerrainDataImporter GetTerrainDataImporter(IGPInputFileFormat gpInputFileFormat, IInputFile inputFile)
        {
            ITerrainDataImporter terrainDataImporter;
            switch (gpInputFileFormat.FileFormat)
            {
                case "XYZ":
                    terrainDataImporter = GetTerrainXYZDataImporter(inputFile);
                    break;
                case "GENERATE":
                    terrainDataImporter = GetTerrainGENERATEDataImporter(inputFile);
                    break;
                case "LAS":
                    terrainDataImporter = GetTerrainLASDataImporter(inputFile);
                    break;
                // The SID keyword selects TerrainMG4DataImporterClass, this program's own
                // importer, instead of one of the ArcGIS importer classes used for the other
                // formats.
                case "SID":
                    terrainDataImporter = GetTerrainMG4DataImporter(inputFile);
                    break;
                default:
                    throw new GPException(GPExceptionSeverity.Error, "Invalid Output Feature Buffer. Unable To Get Terrain Data Importer. Unhandled Case." + ObjectToString.GetNewline() + "gpInputFileFormat: " + ObjectToString.GetToString(gpInputFileFormat));
            }
            return terrainDataImporter;
        }

        /// <summary>
        /// The XYZ and GENERATE importers share one class and differ only in the FileFormat value,
        /// which is set before the file is added.
        /// </summary>
        private ITerrainDataImporter GetTerrainXYZDataImporter(IInputFile inputFile)
        {
            ITerrainDataImporter terrainDataImporter = new TerrainAsciiDataImporterClass();
            ITerrainAsciiDataImporter terrainAsciiDataImporter = terrainDataImporter as ITerrainAsciiDataImporter;
            terrainAsciiDataImporter.FileFormat = esriTerrainAsciiDataFormatType.esriTerrainAsciiDataFormatTypeSimpleXYZ;

            try
            {
                terrainDataImporter.AddFile(inputFile.Path);
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Add File To Terrain XYZ Data Importer." + ObjectToString.GetNewline() + "inputFile: " + ObjectToString.GetToString(inputFile), comException);
            }
            return terrainDataImporter;
        }

         private ITerrainDataImporter GetTerrainGENERATEDataImporter(IInputFile inputFile)
        {
            ITerrainDataImporter terrainDataImporter = new TerrainAsciiDataImporterClass();
            ITerrainAsciiDataImporter terrainAsciiDataImporter = terrainDataImporter as ITerrainAsciiDataImporter;
            terrainAsciiDataImporter.FileFormat = esriTerrainAsciiDataFormatType.esriTerrainAsciiDataFormatTypeGENERATE;

            try
            {
                terrainDataImporter.AddFile(inputFile.Path);
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Add File To Terrain GENERATE Data Importer." + ObjectToString.GetNewline() + "inputFile: " + ObjectToString.GetToString(inputFile), comException);
            }
            return terrainDataImporter;
        }

        private ITerrainDataImporter GetTerrainLASDataImporter(IInputFile inputFile)
        {
            ITerrainDataImporter terrainDataImporter = new TerrainLasDataImporterClass();
            ITerrainLasDataImporter terrainLasDataImporter = terrainDataImporter as ITerrainLasDataImporter;
            // Requests all return types rather than a single return number before the file is
            // added.
            terrainLasDataImporter.AddReturnNumber(esriTerrainLasReturnType.esriTerrainLasReturnTypeAllReturns);

            try
            {
                terrainDataImporter.AddFile(inputFile.Path);
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Add File To Terrain LAS Data Importer." + ObjectToString.GetNewline() + "inputFile: " + ObjectToString.GetToString(inputFile), comException);
            }
            return terrainDataImporter;
        }

        /// <summary>
        /// The MG4 importer is reached through the LAS importer interface, which
        /// TerrainMG4DataImporterClass implements; there AddReturnNumber only records the value,
        /// and AddFile reads the file's bounds and count at once.
        /// </summary>
        private ITerrainDataImporter GetTerrainMG4DataImporter(IInputFile inputFile)
        {
            ITerrainDataImporter terrainDataImporter = new TerrainMG4DataImporterClass();
            ITerrainLasDataImporter terrainLasDataImporter = terrainDataImporter as ITerrainLasDataImporter;
            terrainLasDataImporter.AddReturnNumber(esriTerrainLasReturnType.esriTerrainLasReturnTypeAllReturns);

            try
            {
                terrainLasDataImporter.AddFile(inputFile.Path);
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Add File To Terrain LAS Data Importer." + ObjectToString.GetNewline() + "inputFile: " + ObjectToString.GetToString(inputFile), comException);
            }
            return terrainDataImporter;
        }

        /// <summary>
        /// The count is a double as the importer interface returns it; for the MG4 importer it is
        /// the sum over all files added so far.
        /// </summary>
        private double GetPointCount(ITerrainDataImporter terrainDataImporter)
        {
            try
            {
                return terrainDataImporter.GetPointCount();
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Get Point Count From Terrain Data Importer." + ObjectToString.GetNewline() + "terrainDataImporter: " + ObjectToString.GetToString(terrainDataImporter), comException);
            }
        }

        /// <summary>
        /// Chooses the reference the extent is requested in: the input's when it is known,
        /// otherwise the output's. The returned envelope carries that reference, which
        /// Get2DGeometry copies onto the footprint and GetGeometry relies on as the source when
        /// projecting.
        /// </summary>
        private IEnvelope GetEnvelope(ITerrainDataImporter terrainDataImporter, ISpatialReference inputSpatialReference, ISpatialReference outputSpatialReference)
        {
            IEnvelope envelope;
            ESRI.ArcGIS.Geometry.ISpatialReference spatialReference = inputSpatialReference.IsUnknown ? outputSpatialReference.SpatialReference : inputSpatialReference.SpatialReference;

            try
            {
                envelope = terrainDataImporter.GetDataExtent(spatialReference);
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Get Data Extent From Terrain Data Importer." + ObjectToString.GetNewline() + "terrainDataImporter: " + ObjectToString.GetToString(terrainDataImporter) + "spatialReference: " + ObjectToString.GetToString(spatialReference), comException);
            }
            return envelope;
        }
        #endregion

        #region Envelope
        /// <summary>
        /// Checks in order: null, then empty, then no overlap with the processing extent. A null
        /// extent envelope means no processing extent was set, so the overlap test is skipped and
        /// any non-empty envelope passes.
        /// </summary>
        private void ValidateEnvelope(IEnvelope envelope, IESExtent esExtent)
        {
            if (envelope == null)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Invalid Envelope. Envelope Is Null.");
            }
            else if (envelope.IsEmpty)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Invalid Envelope. Envelope Is Empty.");
            }
            else if (esExtent.Envelope != null && !Intersect(esExtent.Envelope, envelope))
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Invalid Envelope. Envelope Does Not Intersect Extent." + ObjectToString.GetNewline() + "envelope: " + ObjectToString.GetToString(envelope) + "esExtent: " + ObjectToString.GetToString(esExtent));
            }
        }

        /// <summary>
        /// Uses the negation of Disjoint, so envelopes that only share an edge or a corner count as
        /// intersecting.
        /// </summary>
        private bool Intersect(IEnvelope envelopeA, IEnvelope envelopeB)
        {
            bool intersects;
            IRelationalOperator relationalOperatorA = envelopeA as IRelationalOperator;
            IGeometry geometryB = envelopeB;

            try
            {
                intersects = !relationalOperatorA.Disjoint(geometryB);
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Determine If Envelopes Intersect." + ObjectToString.GetNewline() + "envelopeA: " + ObjectToString.GetToString(envelopeA) + "envelopeB: " + ObjectToString.GetToString(envelopeB), comException);
            }
            return intersects;
        }

        /// <summary>
        /// These accessors return the envelope's values unchanged; for the MG4 importer, ZMin and
        /// ZMax are the Z bounds it set on the envelope.
        /// </summary>
        private double GetXMin(IEnvelope envelope)
        {
            return envelope.XMin;
        }

        private double GetXMax(IEnvelope envelope)
        {
            return envelope.XMax;
        }

        private double GetYMin(IEnvelope envelope)
        {
            return envelope.YMin;
        }

        private double GetYMax(IEnvelope envelope)
        {
            return envelope.YMax;
        }

        private double GetZMin(IEnvelope envelope)
        {
            return envelope.ZMin;
        }

        private double GetZMax(IEnvelope envelope)
        {
            return envelope.ZMax;
        }
        #endregion

        #region Geometry
        /// <summary>
        /// Projection runs only when both references are known. When the input is unknown,
        /// GetEnvelope already tagged the extent with the output reference, so the coordinates are
        /// taken as being in it and nothing is projected. When only the output is unknown, the
        /// shape stays in the input reference. Project works on the geometry itself, which is why
        /// the same object is returned.
        /// </summary>
        private IGeometry GetGeometry(IEnvelope envelope, IOutputHasZ outputHasZ, ISpatialReference inputSpatialReference, ISpatialReference outputSpatialReference)
        {
            IGeometry geometry = outputHasZ.HasZ ? Get3DGeometry(envelope) : Get2DGeometry(envelope);
            if (!outputSpatialReference.IsUnknown && !inputSpatialReference.IsUnknown)
            {
                try
                {
                    geometry.Project(outputSpatialReference.SpatialReference);
                }
                catch (COMException comException)
                {
                    throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Project Geometry From Input Spatial Reference To Output Spatial Reference." + ObjectToString.GetNewline() + "geometry: " + ObjectToString.GetToString(geometry) + "inputSpatialReference: " + ObjectToString.GetToString(inputSpatialReference) + "outputSpatialReference: " + ObjectToString.GetToString(outputSpatialReference), comException);
                }
            }
            return geometry;
        }

        /// <summary>
        /// Builds the footprint rectangle by walking the corners clockwise from the upper right.
        /// Close adds the closing vertex so the ring ends where it began. Type.Missing fills the
        /// optional before and after arguments, so each point is appended at the end.
        /// </summary>
        private IGeometry Get2DGeometry(IEnvelope envelope)
        {
            IGeometry geometry = new PolygonClass();
            IPointCollection pointCollection = geometry as IPointCollection;
            object missing = Type.Missing;

            pointCollection.AddPoint(envelope.UpperRight, ref missing, ref missing);
            pointCollection.AddPoint(envelope.LowerRight, ref missing, ref missing);
            pointCollection.AddPoint(envelope.LowerLeft, ref missing, ref missing);
            pointCollection.AddPoint(envelope.UpperLeft, ref missing, ref missing);

            IPolygon polygon = pointCollection as IPolygon;
            polygon.Close();

            // The polygon takes the envelope's reference so that a later Project has a source
            // reference to convert from.
            geometry.SpatialReference = envelope.SpatialReference;
            return geometry;
        }

        /// <summary>
        /// The 3D shape is the 2D footprint extruded from the envelope's ZMin to its ZMax, so its
        /// vertical span equals the data's height range; for example, ZMin 10 and ZMax 45 give a
        /// shape 35 units tall over the same rectangle.
        /// </summary>
        private IGeometry Get3DGeometry(IEnvelope envelope)
        {
            IGeometry geometry;
            IGeometry geometry2D = Get2DGeometry(envelope);
            IExtrude extrude = new GeometryEnvironmentClass();

            try
            {
                geometry = extrude.ExtrudeFromTo(envelope.ZMin, envelope.ZMax, geometry2D);
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Extrude From Envelope Z Min To Envelope Z Max Using Base 2D Geometry." + ObjectToString.GetNewline() + "extrude: " + ObjectToString.GetToString(extrude) + "envelope.ZMin: " + ObjectToString.GetToString(envelope.ZMin) + "envelope.ZMax: " + ObjectToString.GetToString(envelope.ZMax) + "geometry2D: " + ObjectToString.GetToString(geometry2D), comException);
            }
            return geometry;
        }

        private void ValidateGeometry(IGeometry geometry)
        {
            if (geometry == null)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Invalid Geometry. Geometry Is Null.");
            }
            else if (geometry.IsEmpty)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Invalid Geometry. Geometry Is Empty.");
            }
        }
        #endregion

        #region Average Point Spacing
        /// <summary>
        /// Treats the points as evenly spread, each owning a square of equal area, and returns that
        /// square's side. Example: a 1000 by 500 extent holds 500000 square units; with 2000000
        /// points each gets 0.25, so the spacing is the square root, 0.5.
        /// </summary>
        private double GetAveragePointSpacing(IEnvelope envelope, double pointCount)
        {
            double averagePointSpacing;
            IArea area = envelope as IArea;

            if (area.Area <= 0.0)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Get Average Point Spacing. area.Area <= 0." + ObjectToString.GetNewline() + "area.Area: " + ObjectToString.GetToString(area.Area));
            }
            // The area is known to be positive here. A point count of zero divides to positive
            // infinity, which passes both checks; a negative count gives a negative quotient,
            // which the next check rejects.
            double averageAreaPerPoint = GetAverageAreaPerPoint(area, pointCount);
            if (averageAreaPerPoint <= 0.0)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable to Get Average Point Spacing. averageAreaPerPoint <= 0." + ObjectToString.GetNewline() + "averageAreaPerPoint: " + ObjectToString.GetToString(averageAreaPerPoint));
            }
            averagePointSpacing = Math.Sqrt(averageAreaPerPoint);
            return averagePointSpacing;
        }

        private double GetAverageAreaPerPoint(IArea area, double pointCount)
        {
            return area.Area / pointCount;
        }

        /// <summary>
        /// Final check on the value written to the Pt_Spacing field.
        /// </summary>
        private void ValidateAveragePointSpacing(double averagePointSpacing)
        {
            if (averagePointSpacing <= 0.0)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Invalid Average Point Spacing. averagePointSpacing <= 0." + ObjectToString.GetNewline() + "averagePointSpacing: " + ObjectToString.GetToString(averagePointSpacing));
            }
        }
        #endregion

        #region FeatureBuffer
        /// <summary>
        /// Creates the buffer from the output feature class, then sets the shape and nine
        /// attributes by field name, so the output schema must hold the FileName, Pt_Count,
        /// Pt_Spacing and X, Y and Z minimum and maximum fields. The buffer is returned without
        /// being stored; OutputFeatureCursor.InsertFeatureBuffer takes it through this class's
        /// FeatureBuffer property.
        /// </summary>
        private IFeatureBuffer GetFeatureBuffer(IGPOutputFeatureClass gpOutputFeatureClass, IGeometry geometry, IInputFile inputFile, double pointCount, double averagePointSpacing, double xMin, double xMax, double yMin, double yMax, double zMin, double zMax)
        {
            IFeatureBuffer featureBuffer;
            try
            {
                featureBuffer = gpOutputFeatureClass.FeatureClass.CreateFeatureBuffer();
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Create Feature Buffer." + ObjectToString.GetNewline() + "gpOutputFeatureClass: " + ObjectToString.GetToString(gpOutputFeatureClass), comException);
            }

            // Viewed through IFeature so the helpers below can set the shape and write values by
            // field index.
            IFeature feature = featureBuffer as IFeature;
            SetShape(feature, geometry);
            SetField(feature, "FileName", inputFile.Name);
            SetField(feature, "Pt_Count", pointCount);
            SetField(feature, "Pt_Spacing", averagePointSpacing);
            SetField(feature, "X_Min", xMin);
            SetField(feature, "X_Max", xMax);
            SetField(feature, "Y_Min", yMin);
            SetField(feature, "Y_Max", yMax);
            SetField(feature, "Z_Min", zMin);
            SetField(feature, "Z_Max", zMax);

            return featureBuffer;
        }

        /// <summary>
        /// A COM error from the assignment is rethrown as a Warn-level GPException naming the
        /// feature and the geometry.
        /// </summary>
        private void SetShape(IFeature feature, IGeometry geometry)
        {
            try
            {
                feature.Shape = geometry;
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Set Shape." + ObjectToString.GetNewline() + "feature: " + ObjectToString.GetToString(feature) + "geometry: " + ObjectToString.GetToString(geometry), comException);
            }
        }

        /// <summary>
        /// Looks the field up by name on every call and writes by the index found; the value
        /// parameter is object, so the doubles passed in arrive boxed.
        /// </summary>
        private void SetField(IFeature feature, string name, object value)
        {
            IFields fields = feature.Fields;
            int index = fields.FindField(name);

            try
            {
                feature.set_Value(index, value);
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Unable To Set Field." + ObjectToString.GetNewline() + "feature: " + ObjectToString.GetToString(feature) + "name: " + ObjectToString.GetToString(name) + "value: " + ObjectToString.GetToString(value), comException);
            }
        }

        private void ValidateFeatureBuffer(IFeatureBuffer featureBuffer)
        {
            if (featureBuffer == null)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Feature Buffer Is Null.");
            }
            else if (featureBuffer.Shape == null)
            {
                throw new GPException(GPExceptionSeverity.Warn, "Invalid Output Feature Buffer. Feature Buffer Shape Is Null." + ObjectToString.GetNewline() + "featureBuffer: " + ObjectToString.GetToString(featureBuffer));
            }
        }
        #endregion
    }
}
