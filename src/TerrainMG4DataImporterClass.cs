/*
 * Implements the ArcGIS terrain importer interfaces over the LizardTech lidar SDK, so MG4 point
 * files can be summarised the same way as LAS files. AddFile reads each file's bounds and point
 * count, and GetDataExtent and GetPointCount report the running totals. Import, AddFolder and
 * AddProperty throw, and the remaining setters only store their arguments. SetEmpty resets the
 * accumulated state, and the constructor calls it so that the list and bounds exist before first
 * use.
 */
using System;
using System.Collections.Generic;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GeoDatabaseExtensions;
using ESRI.ArcGIS.esriSystem;

using LizardTech.LidarSDK;

namespace MG4ArcGIS
{
    public class TerrainMG4DataImporterClass : ITerrainLasDataImporter, ITerrainDataImporter
    {
        private List<esriTerrainLasReturnType> returnNumbers;
        private double pointcount;
        private ILongArray classcodes;
        private ESRI.ArcGIS.Geometry.ISpatialReference spatialref;
        private MG4PointReader MG4Reader;
        /// <summary>
        /// Union of the bounds of all added files; SetEmpty replaces it with a fresh Bounds.
        /// </summary>
        private Bounds bounds;

        /// <summary>
        /// Changed only through OverwriteMaxShapePointCount; SetEmpty leaves it as it is.
        /// </summary>
        public int MaxShapePointCount { get; private set; }


        public TerrainMG4DataImporterClass()
        {
            SetEmpty();
        }

        /// <summary>
        /// Each call reads one file and disposes its reader, but grows the bounds and adds to the
        /// count, so multiple files accumulate into one extent and total.
        /// </summary>
        public void AddFile(string fileName)
        {
            // The reader is cast to PointSource to reach getBounds and getNumPoints, and it is
            // disposed only after both values have been read.
            MG4Reader = new MG4PointReader();
            MG4Reader.init(fileName);
            bounds.grow(((PointSource)MG4Reader).getBounds());
            pointcount += ((PointSource)MG4Reader).getNumPoints();
            MG4Reader.Dispose();
        }

        public void AddFolder(string folderName, string fileExtension, bool bRecursive)
        {
            throw new ApplicationException("Not Implemented.");
        }

        public void AddProperty(esriTerrainLasDataPropertyType property, string FieldName)
        {
            throw new ApplicationException("Not Implemented.");
        }

        /// <summary>
        /// Only records the requested type; the count in AddFile comes from getNumPoints whatever
        /// types were added.
        /// </summary>
        public void AddReturnNumber(esriTerrainLasReturnType returnNumber)
        {
            returnNumbers.Add(returnNumber);
        }

        /// <summary>
        /// The envelope is in the file's own coordinates and carries the target reference, which
        /// the caller gives as the one those coordinates are in.
        /// </summary>
        public IEnvelope GetDataExtent(ESRI.ArcGIS.Geometry.ISpatialReference pTargetSpatialReference)
        {
            IEnvelope env = new EnvelopeClass();
            // PutCoords takes only X and Y, so the Z range is set separately afterwards from the
            // accumulated Z bounds.
            env.PutCoords(bounds.x.min, bounds.y.min, bounds.x.max, bounds.y.max);
            env.SpatialReference = pTargetSpatialReference;
            env.ZMax = bounds.z.max;
            env.ZMin = bounds.z.min;
            return env;
        }

        public double GetPointCount()
        {
            return pointcount;
        }

        public void Import(IFeatureClass pOutputFeatureClass, double TileSize, double zFactor, IEnvelope pAOI, ESRI.ArcGIS.esriSystem.ITrackCancel pTrackCancel, out int pcOutsidePoints)
        {
            throw new ApplicationException("Not Implemented.");
        }

        public void OverwriteMaxShapePointCount(int newCount)
        {
            MaxShapePointCount = newCount;
        }

        public void SetClassCodes(ILongArray pCodes)
        {
            classcodes = pCodes;
        }

        /// <summary>
        /// Resets the bounds, the count and the stored settings so the same instance can start a
        /// new set of files.
        /// </summary>
        public void SetEmpty()
        {
            returnNumbers = new List<esriTerrainLasReturnType>();
            pointcount = 0d;
            classcodes = null;
            spatialref = null;
            bounds = new Bounds();
        }

        public void SetSourceDataSpatialReference(ESRI.ArcGIS.Geometry.ISpatialReference pSpatialRef)
        {
            spatialref = pSpatialRef;
        }
    }
}
