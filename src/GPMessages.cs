/*
 * Adapts the framework's message collection to the program's own four-level interface: info
 * becomes a plain message, warn a warning, error an error with code 1, and fatal an abort.
 */
using ESRI.ArcGIS.Geodatabase;

namespace MG4ArcGIS
{
    public class GPMessages
        :
        IGPMessages
    {
        // instance variables
        private ESRI.ArcGIS.Geodatabase.IGPMessages _gpMessages;

        // constructors
        public GPMessages(ESRI.ArcGIS.Geodatabase.IGPMessages gpMessages)
        {
            _gpMessages = gpMessages;
        }

        // methods
        public void AddInfo(string message)
        {
            _gpMessages.AddMessage(message);
        }

        public void AddWarn(string message)
        {
            _gpMessages.AddWarning(message);
        }

        public void AddError(string message)
        {
            _gpMessages.AddError(1, message);
        }

        public void AddFatal(string message)
        {
            _gpMessages.AddAbort(message);
        }
    }
}
