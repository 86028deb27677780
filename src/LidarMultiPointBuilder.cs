/*
 * Reads a MrSID lidar point file through the LizardTech SDK and turns its points into Z-aware
 * multipoint geometries, keeping only points that pass optional classification and return-number
 * filters. The constructor opens the reader, picks the channels to read and sets up one of two
 * modes. In disjoint mode it lays a grid of square tiles over the file's extent. Otherwise it
 * primes a read buffer for batches taken in read order. Callers then call GetNextMultipointClass
 * until it returns null. Both modes share the point buffer and buffer index that filterCheck
 * reads. Static helpers build the multipoint output feature class.
 */
using System;
using System.Collections.Generic;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;

using LizardTech.LidarSDK;

namespace MG4ArcGIS
{
    public class LidarMultiPointBuilder        
    {
        #region members

        /// <summary>
        /// Target point count per tile or batch; with the spacing it sets TileSide and
        /// MaxAreaPerRow, so a tile of side TileSide holds about this many points at the given
        /// density.
        /// </summary>
        private const uint NominalTileCapacity = 50000;
        /// <summary>
        /// Upper limit on points per multipoint in read-order mode, and the size of that mode's
        /// read buffer.
        /// </summary>
        private const uint MaxPointsPerRow = 3500;

        // Public:
        public string SrcLidarFile = null;
        public IFeatureClass DestFC = null;

        // private:

        // MG4:
        PointIterator MG4PointInterator;
        /// <summary>
        /// Channel layout shared by every PointData and iterator: X, Y, Z first, then whichever of
        /// ClassId, ReturnNum and NumReturns are present.
        /// </summary>
        PointInfo MG4PointInfo;
        MG4PointReader MG4Reader;
        /// <summary>
        /// Average point spacing in file units; sizes tiles and read-order batches.
        /// </summary>
        double averagepointspacing = 0;

        // One-by-One functionality:
        private PointData MG4PointData = null;
        /// <summary>
        /// Position in MG4PointData of the point being examined; filterCheck reads the point at
        /// this index.
        /// </summary>
        uint MG4BufferIndex = 0;
        /// <summary>
        /// Set once no more multipoints can be produced: after the last tile, or when a read
        /// returns no points.
        /// </summary>
        bool MG4EOF = false;
        /// <summary>
        /// Running total of points that passed the filter and were added to a multipoint.
        /// </summary>
        int MG4_OneByOneCount = 0;
        /// <summary>
        /// Number of points held in MG4PointData from the latest read; the buffer index runs from
        /// zero up to this.
        /// </summary>
        long MG4BufferSize = 0;

        private int TileCount = 0;
        /// <summary>
        /// Raw points read from the file before filtering, summed over all reads.
        /// </summary>
        public long PointsRead { get; private set; }

        // Filtering:
        private long[] ClassCodesOI = null;
        /// <summary>
        /// Return numbers to keep; null means no return filter. It may be empty when the only
        /// choice is last returns.
        /// </summary>
        private int[] ReturnNumsOI = null;
        /// <summary>
        /// When true, a point also passes the return filter if its return number equals its number
        /// of returns.
        /// </summary>
        private bool GetLastReturn = false;
        
        // Misc:
        public enum eFormat { LAS, MG4, Invalid }
        /// <summary>
        /// Chooses how PointsCount counts; nothing shown here changes it from MG4.
        /// </summary>
        public eFormat Format = eFormat.MG4;
        /// <summary>
        /// Largest XY bounding-box area allowed for one read-order multipoint, equal to
        /// NominalTileCapacity times spacing squared.
        /// </summary>
        private double MaxAreaPerRow;

        // Binning
        private bool DisjointBinning = true;

        // Tiling MG4 reader
        private Bounds TileBounds;
        /// <summary>
        /// Grid position of the next tile and grid size; tiles go left to right along a row, then
        /// on to the next row.
        /// </summary>
        private int iRow, iCol, RowCount, ColumnCount;
        private double TileSide;
        #endregion

        #region constructors
        /// <summary>
        /// Parses the filter lists, opens the lidar file, and prepares either tiled or read-order
        /// reading. Throws GPException when filtering is asked for but the file lacks the channel
        /// it needs.
        /// </summary>
        public LidarMultiPointBuilder(string src, IFeatureClass outFeatureClass, double spacing, 
            IGPMultiValue _classcodes, IGPMultiValue _returnstrings, bool useDisjointBinning)
        {
            DestFC = outFeatureClass;
            DisjointBinning = useDisjointBinning;
            SrcLidarFile = src;
            averagepointspacing = spacing;
            // For a spacing of 1.0, MaxAreaPerRow is 50000 and TileSide is about 223.6.
            MaxAreaPerRow = NominalTileCapacity * averagepointspacing * averagepointspacing;
            TileSide = averagepointspacing * Math.Sqrt(NominalTileCapacity);

            // Build Classification list
            if (_classcodes != null && _classcodes.Count > 0)
            {
                ClassCodesOI = new long[_classcodes.Count];
                for (int i = 0; i < _classcodes.Count; i++)
                {
                    IGPValue pValue = _classcodes.get_Value(i);
                    // long.Parse throws FormatException if a classification value is not an
                    // integer.
                    long ptclass = long.Parse(pValue.GetAsText());
                    ClassCodesOI[i] = ptclass;
                }
            }

            // Build ReturnNums List
            if (_returnstrings != null && _returnstrings.Count > 0 && !_returnstrings.get_Value(0).GetAsText().Equals("ANY_RETURNS"))
            {
                // Sized for every entry; non-numeric entries shrink it as they are met.
                ReturnNumsOI = new int[_returnstrings.Count];
                int numeric = 0;
                for (int i = 0; i < _returnstrings.Count; i++)
                {
                    IGPValue pValue = _returnstrings.get_Value(i);
                    string sret = pValue.GetAsText();
                    int ret = 0;
                    if (int.TryParse(sret, out ret))
                        ReturnNumsOI[numeric++] = ret;
                    else
                    {
                        // A non-numeric entry asks for last returns; the array shrinks by one for
                        // it, so it ends holding just the numeric codes, written in order from its
                        // start.
                        GetLastReturn = true;
                        int oldlen = ReturnNumsOI.Length;
                        System.Array.Resize(ref ReturnNumsOI, oldlen - 1);
                    }
                }
            }

            MG4Reader = new MG4PointReader();
            // Opens the source file; PointsCount and both reading modes depend on this reader.
            MG4Reader.init(SrcLidarFile);
            MG4PointInfo = new PointInfo();
            System.Collections.ArrayList DesiredChannels = new System.Collections.ArrayList();
            DesiredChannels.Add(MG4Reader.getChannel("X"));
            DesiredChannels.Add(MG4Reader.getChannel("Y"));
            DesiredChannels.Add(MG4Reader.getChannel("Z"));
            // ClassId is read only when the file has it. It is required only when classification
            // codes were given, because filterCheck then reads it for every point.
            if (MG4Reader.getChannel("ClassId") != null)
                DesiredChannels.Add(MG4Reader.getChannel("ClassId"));
            else if (ClassCodesOI != null)
                throw new GPException(GPExceptionSeverity.Error, string.Format("Attempt to filter by Classification but this MrSID file has no Classification field"));
            // ReturnNum and NumReturns are required whenever a return filter is set, even if last
            // returns are not asked for.
            if (MG4Reader.getChannel("ReturnNum") != null)
                DesiredChannels.Add(MG4Reader.getChannel("ReturnNum"));
            else if (ReturnNumsOI != null)
                throw new GPException(GPExceptionSeverity.Error, string.Format("Attempt to filter by Return number but this MrSID file has no ReturnNum field"));
            if (MG4Reader.getChannel("NumReturns") != null)
                DesiredChannels.Add(MG4Reader.getChannel("NumReturns"));
            else if (ReturnNumsOI != null)
                throw new GPException(GPExceptionSeverity.Error, string.Format("Attempt to filter by Return number but this MrSID file has no NumReturns field"));

            // The point layout gets one slot per chosen channel, filled in the order they were
            // added.
            MG4PointInfo.init((uint)DesiredChannels.Count);
            uint cnt = 0;
            foreach (ChannelInfo ci in DesiredChannels)
                MG4PointInfo.getChannel(cnt++).init(ci);


            // Starts at zero in tiled mode; in read-order mode it is replaced by the size of the
            // first read below.
            PointsRead = 0;
            if (DisjointBinning)
            {
               // Set up tiling
                TileSide = averagepointspacing * Math.Sqrt(NominalTileCapacity);
                // Source bounds set the grid. For example, an extent of 1000 by 500 with a 223.6
                // tile side gives ColumnCount 5 and RowCount 3, so 15 tiles.
                Bounds srcbnd = ((PointSource)MG4Reader).getBounds();
                // Ceiling makes the grid cover the whole extent; a zero-length extent still gets
                // one row or column.
                RowCount    = Math.Max(1, (int)Math.Ceiling(srcbnd.y.length() / TileSide));
                ColumnCount = Math.Max(1, (int)Math.Ceiling(srcbnd.x.length() / TileSide));
                // Starts as a zero-size box at the lower-left corner with unlimited Z. Its y.max
                // is the source minimum, so the first tile call places row 0 starting there.
                TileBounds = new Bounds(srcbnd.x.min, srcbnd.x.min, srcbnd.y.min, srcbnd.y.min, Bounds.Huge.z.min, Bounds.Huge.z.max);
            }
            else
            {
                MG4PointData = new PointData();
                // One iterator over the whole file with unlimited bounds, read in buffers of up to
                // MaxPointsPerRow points.
                MG4PointInterator = ((PointSource)MG4Reader).createIterator(Bounds.Huge, 1.0, MG4PointInfo, null);
                MG4PointData.init(MG4PointInfo, MaxPointsPerRow);
                // Primes the buffer so the first GetNext_Naive call starts from buffered points.
                // If nothing is read, EOF is set at once.
                PointsRead = MG4PointInterator.getNextPoints(MG4PointData);
                MG4BufferSize = PointsRead;
                MG4EOF = (PointsRead < 1) ? true : false;
            }
        }
        #endregion

        // Filter based on classcodes of interest, only meaningful for mg4lidar
        private bool filterCheck ()
        {
            // No points excluded
            if (ClassCodesOI == null && ReturnNumsOI == null)
                return true;

            // A point passes when its class is in ClassCodesOI, or when there is no class filter.
            bool bClassCode = ClassCodesOI == null;
            if (!bClassCode)
            {
                int k = 0;
                // The class and return values come from the point at MG4BufferIndex in the current
                // buffer.
                long thisclass = (long)MG4PointData.getChannel("ClassId").getValue(MG4BufferIndex);
                while (!bClassCode && k < ClassCodesOI.Length)
                    bClassCode = thisclass == ClassCodesOI[k++];
            }
            int i = 0;
            bool bRetNum = ReturnNumsOI == null;
            // The return number is read only when a return filter exists; the matching loop below
            // runs only if the class already matched.
            int mgretnum = bRetNum ? 0 : (int)MG4PointData.getChannel("ReturnNum").getValue(MG4BufferIndex);
            while (!bRetNum && i < ReturnNumsOI.Length && bClassCode)
                bRetNum = mgretnum == ReturnNumsOI[i++];
            // Last-return rule: for example, a point with return 3 of 3 passes even if 3 is not in
            // the list.
            if (GetLastReturn && !bRetNum)
            {
                int nr = (int)MG4PointData.getChannel("NumReturns").getValue(MG4BufferIndex);
                bRetNum = mgretnum == nr;
            }
            if (bRetNum)
                return bClassCode;
            return false;
        }

        /// <summary>
        /// Returns the next multipoint, or null when no more can be produced. In tiled mode a tile
        /// whose points are all filtered out still gives an empty multipoint, not null.
        /// </summary>
        public MultipointClass GetNextMultipointClass()
        {
            MultipointClass _multipointClass = null;

            if (DisjointBinning)
                _multipointClass = GetNext_Disjoint();
            else
                _multipointClass = GetNext_Naive();
            return _multipointClass;
        }

        /// <summary>
        /// Builds the multipoint for the grid cell at iRow, iCol, then moves on to the next cell.
        /// </summary>
        private MultipointClass GetNext_Disjoint() 
        {
            if (MG4EOF) return null;

            MultipointClass _multipointClass = new MultipointClass();
            _multipointClass.ZAware = true;
            _multipointClass.MAware = false;
            WKSPointZ[] pPoints2 = null;
            IPointCollection4 pPointCollection = _multipointClass;

            // Each tile starts where the previous tile in the row ended. The first tile of a row
            // returns x to the source minimum and moves y up by one tile side.
            if (iCol > 0) 
                TileBounds.x.min = TileBounds.x.max;
            else
            {
                TileBounds.x.min = ((PointSource)MG4Reader).getBounds().x.min;
                TileBounds.y.min = TileBounds.y.max;
                TileBounds.y.max = TileBounds.y.min + TileSide;
            }
            TileBounds.x.max = TileBounds.x.min + TileSide;
            // Edge tiles are stretched to unlimited bounds on their outer sides, so points on or
            // beyond the source bounds still fall in some tile.
            if (iCol == 0) TileBounds.x.min = Bounds.Huge.x.min;
            if (iRow == 0) TileBounds.y.min = Bounds.Huge.y.min;
            if (iCol == ColumnCount-1) TileBounds.x.max = Bounds.Huge.x.max;
            if (iRow == RowCount-1) TileBounds.y.max = Bounds.Huge.y.max;

            MG4PointData = new PointData();
            PointData probe = new PointData();
            MG4PointInterator = ((PointSource)MG4Reader).createIterator(TileBounds, 1.0, MG4PointInfo, null);
            MG4PointData.init(MG4PointInfo, 2 * NominalTileCapacity);
            // Small second buffer used only to check whether the iterator holds more points after
            // the main read.
            probe.init(MG4PointInfo, 4096);
            // A single read of up to twice the nominal tile capacity makes up the whole tile.
            MG4BufferSize = MG4PointInterator.getNextPoints(MG4PointData);

            // check that we won't have truncated tile
            if (MG4PointInterator.getNextPoints(probe) > 0)
            {
                // A tile holding more than 2 * NominalTileCapacity points would be cut short, so
                // the whole run stops. A smaller spacing gives smaller tiles.
                throw new GPException(GPExceptionSeverity.Error,
                    string.Format("Tile {0}, {1} (out of {2}, {3}) has too many points and can not be added.  Please specify a smaller 'Average Point Spacing'",
                        iRow, iCol, RowCount, ColumnCount));
            }

            PointsRead += MG4BufferSize;
            // Sized for every point read; it is trimmed later to the number that pass the filter.
            pPoints2 = new WKSPointZ[MG4BufferSize];
            
            MG4BufferIndex = 0;
            ChannelData chdX = MG4PointData.getChannel("X");
            ChannelData chdY = MG4PointData.getChannel("Y");
            ChannelData chdZ = MG4PointData.getChannel("Z");

            int numSelectedPts = 0;
            // Copies each point that passes filterCheck into the array, in the same order as the
            // buffer.
            while (MG4BufferIndex < MG4BufferSize)
            {
                if (filterCheck())
                {
                    double x = chdX.getValue(MG4BufferIndex);
                    double y = chdY.getValue(MG4BufferIndex);
                    double z = chdZ.getValue(MG4BufferIndex);
                    pPoints2[numSelectedPts].X = x;
                    pPoints2[numSelectedPts].Y = y;
                    pPoints2[numSelectedPts].Z = z;
                    MG4_OneByOneCount++;
                    numSelectedPts++;
                }
                MG4BufferIndex++;
            }
            ((ChannelInfo)chdX).Dispose();
            ((ChannelInfo)chdY).Dispose();
            ((ChannelInfo)chdZ).Dispose();
            
            // Advances to the next cell in row order. EOF is set after the last cell, so the
            // following call returns null.
            iCol++;
            if (iCol == ColumnCount) { iCol = 0; iRow++; }
            MG4EOF = (iRow == RowCount) ? true : false;

            // Trims the unused tail left by filtered-out points.
            if (numSelectedPts < MG4BufferSize)
                System.Array.Resize(ref pPoints2, numSelectedPts);
            IGeometryBridge2 pGeomBridge = new GeometryEnvironmentClass();
            // Adds the points through pPointCollection, which refers to the returned multipoint
            // itself.
            pGeomBridge.AddWKSPointZs(pPointCollection, ref pPoints2);
            TileCount++;
            return _multipointClass;
        }
        // Generates multipoints in (probably pathological) horizontal scan order - can still be used for data with uniform point density 
        private MultipointClass GetNext_Naive() 
        {
            // Collects filtered points in read order until MaxPointsPerRow is reached, the batch's
            // XY bounding box grows larger than MaxAreaPerRow, or the data runs out.
            MultipointClass _multipointClass = new MultipointClass();
            _multipointClass.ZAware = true;
            _multipointClass.MAware = false;
            WKSPointZ[] pPoints2 = null;
            IPointCollection4 pPointCollection = _multipointClass;
            pPoints2 = new WKSPointZ[MaxPointsPerRow];
            int i = 0;
            Bounds b = new Bounds();
            while (i < MaxPointsPerRow && !MG4EOF)
            {
                // Once the buffer is used up, the next batch is read and the index restarts at
                // zero. An empty read marks the end.
                if (MG4BufferIndex == MG4BufferSize)
                {
                    // fill...
                    MG4BufferSize = MG4PointInterator.getNextPoints(MG4PointData);
                    PointsRead += MG4BufferSize;
                    MG4EOF = (MG4BufferSize < 1) ? true : false;
                    if (MG4EOF)
                        break;
                    MG4BufferIndex = 0;
                }
                else
                {
                    // uses buffer...
                    if (filterCheck())
                    {
                        double x = MG4PointData.getChannel("X").getValue(MG4BufferIndex);
                        double y = MG4PointData.getChannel("Y").getValue(MG4BufferIndex);
                        double z = MG4PointData.getChannel("Z").getValue(MG4BufferIndex);
                        // Growing the box before storing the point lets the size check reject the
                        // point that would push it past the limit.
                        b.grow(x, y, z);
                        // The rejected point keeps its index unchanged, so it becomes the first
                        // point of the next multipoint.
                        if (b.x.length() * b.y.length() > MaxAreaPerRow)
                            break;
                        
                        pPoints2[i].X = x;
                        pPoints2[i].Y = y;
                        pPoints2[i].Z = z;
                        MG4_OneByOneCount++;
                        i++;
                    }
                    MG4BufferIndex++;
                }
            }
            // Null reports that no more points remain; no empty multipoint is returned in this
            // mode.
            if (i == 0) return null; // nothing added this time
            if (i < MaxPointsPerRow) System.Array.Resize(ref pPoints2, i);
            IGeometryBridge2 pGeomBridge = new GeometryEnvironmentClass();
            pGeomBridge.AddWKSPointZs(pPointCollection, ref pPoints2);
            return _multipointClass;
        }

        // Caller must supply file name for multipoints
        public static IFeatureClass CreateFeatureClassFromFCName (string OutputShapefileName, IFeatureClassName featureClassName, ESRI.ArcGIS.Geometry.ISpatialReference projcs)
        {
            // Builds the field set for the multipoint feature class, then creates the class in the
            // workspace or feature dataset named by featureClassName.
            IFields pFields = LidarMultiPointBuilder.GetFields(projcs);
            IFeatureWorkspace pFWS = null;
            IFeatureClass outFC = null;
            ESRI.ArcGIS.Geodatabase.IFieldChecker pFieldChecker = new ESRI.ArcGIS.Geodatabase.FieldCheckerClass();
            IEnumFieldError pEnumFieldError = null;
            IFields pValidatedFields = null;

            // With no feature dataset, the class is created directly in the workspace named by the
            // dataset name.
            if (featureClassName.FeatureDatasetName == null)
            {
                IDatasetName pDatasetName = featureClassName as IDatasetName;
                IWorkspaceName pWorkspaceName = pDatasetName.WorkspaceName;
                IName pName = pWorkspaceName as IName;
                Object obj = pName.Open();
                IWorkspace pWS = obj as IWorkspace;
                pFWS = pWS as IFeatureWorkspace;
                pFieldChecker.ValidateWorkspace = pFWS as IWorkspace;
                // Validation may rename or adjust fields to suit the target workspace; the
                // validated set is what gets created.
                pFieldChecker.Validate(pFields, out pEnumFieldError, out pValidatedFields);
                outFC = pFWS.CreateFeatureClass(OutputShapefileName, pValidatedFields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
            }
            else
            {
                // Otherwise the feature dataset is opened and the class is created inside it.
                IDatasetName pDatasetName = featureClassName.FeatureDatasetName;
                IName pName = pDatasetName as IName;
                Object obj = pName.Open();
                IFeatureDataset pFDS = obj as IFeatureDataset;
                pFieldChecker.ValidateWorkspace = pFDS.Workspace;
                pFieldChecker.Validate(pFields, out pEnumFieldError, out pValidatedFields);
                outFC = pFDS.CreateFeatureClass(OutputShapefileName, pValidatedFields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
            }
            
            return outFC;
        }
        /// <summary>
        /// Starts from the required fields of a simple feature class, changes the Shape field to a
        /// Z-aware multipoint, and adds an integer PointCount field.
        /// </summary>
        private static IFields GetFields (ESRI.ArcGIS.Geometry.ISpatialReference projcs)
        {
            FeatureClassDescriptionClass fcd = new FeatureClassDescriptionClass();
            IFeatureClassDescription fcdesc = fcd;
            IObjectClassDescription pObjDesc = fcdesc as IObjectClassDescription;
            IFields pFields = new FieldsClass();
            IFieldsEdit pFieldsEdit = pFields as IFieldsEdit;
            // create the fields using the required fields method
            IFields pReqFields = pObjDesc.RequiredFields;
            for (int j = 0; j < pReqFields.FieldCount; j++)
            {
                IField pField = pReqFields.get_Field(j);
                if (string.Equals(pField.Name, "SHAPE", StringComparison.OrdinalIgnoreCase))
                {
                    // Create a geometry definition (and spatial reference) for the feature class.
                    ESRI.ArcGIS.Geometry.ISpatialReference pSpatialReference = projcs;
                    // With no spatial reference given, an unknown coordinate system is used.
                    if (pSpatialReference == null)
                        pSpatialReference = new UnknownCoordinateSystemClass();

                    ISpatialReferenceResolution pSpaceRef = pSpatialReference as ISpatialReferenceResolution;
                    // The resolution and tolerance defaults are set on the object passed in as
                    // projcs, not on a copy.
                    pSpaceRef.ConstructFromHorizon();
                    pSpaceRef.SetDefaultXYResolution();
                    pSpaceRef.SetDefaultZResolution();

                    ISpatialReferenceTolerance pSpaceTol = pSpatialReference as ISpatialReferenceTolerance;
                    pSpaceTol.SetDefaultXYTolerance();
                    pSpaceTol.SetDefaultZTolerance();

                    IGeometryDef pGeomDef = new GeometryDefClass();
                    IGeometryDefEdit pGeomDefEdit = (IGeometryDefEdit)pGeomDef;
                    pGeomDefEdit.GeometryType_2 = esriGeometryType.esriGeometryMultipoint;
                    pGeomDefEdit.HasM_2 = false;
                    pGeomDefEdit.HasZ_2 = true;
                    pGeomDefEdit.SpatialReference_2 = pSpatialReference;
                    // One spatial index grid with size 0.
                    pGeomDefEdit.GridCount_2 = 1;
                    pGeomDefEdit.set_GridSize(0, 0.0);
                    IFieldEdit pFieldEdit = pField as IFieldEdit;
                    pFieldEdit.GeometryDef_2 = pGeomDef;
                }
                pFieldsEdit.AddField(pField);
            }
            FieldClass fc = new FieldClass();
            fc.Type_2 = esriFieldType.esriFieldTypeInteger;
            fc.Name_2 = "PointCount";
            pFieldsEdit.AddField(fc);
            return pFields;
        }
        /// <summary>
        /// For MG4, gives the reader's total point count before filtering, cast to int. LAS gives
        /// 0, and any other format gives -1.
        /// </summary>
        public int PointsCount
        {
            get
            {
                int cnt = 0;
                switch (Format)
                {
                    case eFormat.MG4:
                        cnt = (int)MG4Reader.getNumPoints();
                        break;
                    case eFormat.LAS:
                        break;
                    default:
                        cnt = -1;
                        break;
                }
                return cnt;
            }
        }
    }
}
