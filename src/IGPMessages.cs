using System;

namespace MG4ArcGIS
{
    /// <summary> 
    /// Defines methods for adding (and checking the existence of) Geoprocessor (GP) error, fatal, informative, or warning messages. 
    /// </summary> 
    public interface IGPMessages
    {
        /// <summary> 
        /// Logs an Error message. 
        /// </summary> 
        /// <param name="message">The Error message.</param> 
        void AddError(
          String message);

        /// <summary> 
        /// Logs a Fatal message. 
        /// </summary> 
        /// <param name="message">The Fatal message.</param> 
        void AddFatal(
          String message);

        /// <summary> 
        /// Logs an Informative message. 
        /// </summary> 
        /// <param name="message">The Informative message.</param> 
        void AddInfo(
          String message);

        /// <summary> 
        /// Logs a Warning message. 
        /// </summary> 
        /// <param name="message">The Warning message.</param> 
        void AddWarn(
          String message);
    }
}
