using System;
using System.Runtime.InteropServices;
using PritaRen;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.UI;

namespace IXSurfaceApp.Service
{
    /// <summary>
    /// Makes this model's CP link: StartService creates the CPService, BindService initializes it
    /// with the event, telemetry and forward-programming callbacks until the CP library is up.
    /// </summary>
    public class IXServiceFactory : IServiceFactory
    {
        private CPService _comms;

        public ICPService Comms => _comms;

        public void StartService(Android.App.Activity activity)
        {
            if (_comms == null)
            {
                _comms = new CPService();
            }
        }

        public void StopService(Android.App.Activity activity)
        {
            if (_comms != null)
            {
                ((ICPService)_comms).Terminate();
                _comms = null;
            }
        }

        public bool BindService(Android.App.Activity activity)
        {
            if (_comms == null)
            {
                return false;
            }

            if (!_comms.IsInitialized)
            {
                ((ICPService)_comms).Initialize(HandleEvent, HandleTelemetry, HandleFwdPgm);
            }

            return _comms.IsInitialized;
        }

        public void UnbindService(Android.App.Activity activity)
        {
        }

        /// <summary>
        /// Until the background monitor takes the callbacks over, the CP's debug messages are
        /// logged and other events are let go.
        /// </summary>
        private static void HandleEvent(EEventId eventId, IntPtr payload)
        {
            if (eventId == EEventId.SG3_EVENT_DEBUG_MSG && payload != IntPtr.Zero)
            {
                SollazaLogger.WriteLine(Marshal.PtrToStringAuto(payload));
            }
        }

        private static void HandleTelemetry(EEventId eventId, IntPtr payload)
        {
        }

        private static void HandleFwdPgm(IntPtr payload)
        {
        }
    }
}
