// Stand-in for the GIS host's object model, namespace ESRI.ArcGIS.GeoDatabaseExtensions: the
// terrain data importer interfaces. The host's ASCII and LAS importers are not in the stand-in
// (the tools' format domain allows only "SID"): adding a file to them throws. See README.md.
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.GeoDatabaseExtensions
{
    public enum esriTerrainLasReturnType
    {
        esriTerrainLasReturnTypeAllReturns,
    }

    public enum esriTerrainAsciiDataFormatType
    {
        esriTerrainAsciiDataFormatTypeSimpleXYZ,
        esriTerrainAsciiDataFormatTypeGENERATE,
    }

    public enum esriTerrainLasDataPropertyType
    {
    }

    public interface ITerrainDataImporter
    {
        void AddFile(string fileName);
        double GetPointCount();
        IEnvelope GetDataExtent(ISpatialReference targetSpatialReference);
    }

    public interface ITerrainLasDataImporter : ITerrainDataImporter
    {
        void AddReturnNumber(esriTerrainLasReturnType returnNumber);
    }

    public interface ITerrainAsciiDataImporter : ITerrainDataImporter
    {
        esriTerrainAsciiDataFormatType FileFormat { get; set; }
    }

    public class TerrainAsciiDataImporterClass : ITerrainAsciiDataImporter
    {
        public esriTerrainAsciiDataFormatType FileFormat { get; set; }

        /// <summary>
        /// Point count and extent throw as well, where the host's importers report them for the
        /// files added.
        /// </summary>
        public void AddFile(string fileName) { throw Lacks(); }
        public double GetPointCount() { throw Lacks(); }
        public IEnvelope GetDataExtent(ISpatialReference targetSpatialReference) { throw Lacks(); }

        internal static COMException Lacks()
        {
            return new COMException("The stand-in lacks the host's ASCII and LAS terrain data importers.");
        }
    }

    public class TerrainLasDataImporterClass : ITerrainLasDataImporter
    {
        /// <summary>
        /// The return number is ignored here, while the host's LAS importer keeps it to choose
        /// which returns to read.
        /// </summary>
        public void AddReturnNumber(esriTerrainLasReturnType returnNumber) { }
        public void AddFile(string fileName) { throw TerrainAsciiDataImporterClass.Lacks(); }
        public double GetPointCount() { throw TerrainAsciiDataImporterClass.Lacks(); }
        public IEnvelope GetDataExtent(ISpatialReference targetSpatialReference) { throw TerrainAsciiDataImporterClass.Lacks(); }
    }
}
