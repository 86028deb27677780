/*
 * Wraps an insert cursor on the output feature class so that feature buffers can be written in
 * bulk. The constructor opens the cursor with buffering and hands it to a ComReleaser, so Dispose
 * releases the COM object. Buffered inserts are written out on Flush, which belongs before
 * Dispose. Insert and flush failures are rethrown as Error-level GPExceptions.
 */
using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;

namespace MG4ArcGIS
{
    public class OutputFeatureCursor : IOutputFeatureCursor, IDisposable
    {
        private IFeatureCursor _featureCursor;
        private ComReleaser _comReleaser;

        public OutputFeatureCursor(IGPOutputFeatureClass gpOutputFeatureClass)
        {
            _featureCursor = GetFeatureCursor(gpOutputFeatureClass);
            _comReleaser = new ComReleaser();
            _comReleaser.ManageLifetime(_featureCursor);
        }

        public void Dispose()
        {
            _comReleaser.Dispose();
        }

        private IFeatureCursor GetFeatureCursor(IGPOutputFeatureClass gpOutputFeatureClass)
        {
            // Passing true asks for a buffered insert cursor, which is why Flush exists.
            return gpOutputFeatureClass.FeatureClass.Insert(true);
        }

        public void InsertFeatureBuffer(IOutputFeatureBuffer outputFeatureBuffer)
        {
            try
            {
                _featureCursor.InsertFeature(outputFeatureBuffer.FeatureBuffer);
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Error, "Unable To Insert Output Feature Buffer Via Feature Cursor." + ObjectToString.GetNewline() + "_featureCursor: " + ObjectToString.GetToString(_featureCursor) + "outputFeatureBuffer: " + ObjectToString.GetToString(outputFeatureBuffer), comException);
            }
        }

        public void Flush()
        {
            try
            {
                _featureCursor.Flush();
            }
            catch (COMException comException)
            {
                throw new GPException(GPExceptionSeverity.Error, "Unable To Flush Feature Cursor. _featureCursor: " + ObjectToString.GetToString(_featureCursor), comException);
            }
        }
    }
}
