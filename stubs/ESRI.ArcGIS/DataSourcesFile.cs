// Stand-in for the GIS host's object model, namespace ESRI.ArcGIS.DataSourcesFile: file and
// folder values. Not the host; see README.md.
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesFile
{
    public class DEFileClass : DataElementBase<DEFileTypeClass> { }
    public class DEFileTypeClass : GPDataTypeBase<DEFileClass> { }

    public interface IDEFolder
    {
    }

    public class DEFolderClass : DataElementBase<DEFolderTypeClass>, IDEFolder { }
    public class DEFolderTypeClass : GPDataTypeBase<DEFolderClass> { }
}
