/*
 * Broadcast receiver that remembers whether the last screen broadcast was screen-on or screen-off;
 * it starts as on, and other actions leave it unchanged.
 */
using System;
using Android.Content;

namespace PritaRen.UI.Common
{
    class ScreenEventReceiver : BroadcastReceiver
    {
        public bool WasScreenOn { get; set; } = true;

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == Intent.ActionScreenOff)
            {
                this.WasScreenOn = false;
            }
            else if (intent.Action == Intent.ActionScreenOn)
            {
                this.WasScreenOn = true;
            }
        }
    }
}
