/*
 * Adapts an optional ArcGIS cancel tracker to the program's own ITrackCancel, treating a missing
 * tracker as never cancelled and making Cancel do nothing without one.
 */
using ESRI.ArcGIS.esriSystem;

namespace MG4ArcGIS
{
    public class TrackCancel : ITrackCancel
    {
        private ESRI.ArcGIS.esriSystem.ITrackCancel _trackCancel;

        public TrackCancel(ESRI.ArcGIS.esriSystem.ITrackCancel trackCancel)
        {
            _trackCancel = trackCancel;
        }

        public bool IsCancelPressed
        {
            get
            {
                if (_trackCancel == null)
                {
                    return false;
                }
                else
                {
                    // Continue returns false once cancellation has been requested, so its negation
                    // reports a pending cancel.
                    return !_trackCancel.Continue();
                }
            }
        }

        public void Cancel()
        {
            if (_trackCancel != null)
            {
                _trackCancel.Cancel();
            }
        }
    }
}
