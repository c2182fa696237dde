/*
 * Groups static Android helpers for device state, radio-button groups, dp/px conversion and
 * storage paths, plus extension methods that forward to them. The RF helpers resolve ICPService
 * from the IoC container on each call and treat a null result as nothing to do. TurnOnRfDeck first
 * asks IsRFEnabled, so an already-enabled deck is left alone. The RadioGroup helpers convert
 * between a child's position and its view id, and ignore out-of-range input instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.App.Admin;
using Android.Bluetooth;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Net.Wifi;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Java.IO;
using PritaRen.Core;
using static PritaRen.Core.Globals;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry;

using _Microsoft.Android.Resource.Designer;
using Math = System.Math;

namespace PritaRen.UI.Common
{
    public class Utils
    {
        public static void PutScreenToSleep(Context context)
        {
            // LockNow only works when the app is an active device administrator; Android throws a
            // SecurityException otherwise.
            var pm = (DevicePolicyManager)context.GetSystemService(Context.DevicePolicyService);
            pm.LockNow();
        }

        public static void TurnOffRfDeck()
        {
            var ICP = IoC.Resolve<ICPService>();
            ICP?.EnableRFCommunications(false);
        }

        public static void TurnOnRfDeck()
        {
            if (IsRFEnabled())
            {
                return;
            }

            var ICP = IoC.Resolve<ICPService>();
            if (ICP != null)
            {
                ICP.EnableRFCommunications(true);
                // Blocks the calling thread for 250 ms after the enable request, and only when the
                // request was actually sent.
                Thread.Sleep(250);
            }
        }

        public static bool IsRFEnabled()
        {
            var result = false;
            try
            {
                var ICP = IoC.Resolve<ICPService>();
                if (ICP != null)
                {
                    result = ICP.IsRFEnabled();
                }
            }
            catch (Exception e)
            {
                // Any failure while resolving or querying counts as disabled, so false means
                // either off or unavailable.
                result = false;//use status fallback
            }
            return result;

        }

        public static bool IsWifiEnabled()
        {
            var wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
            return wifiManager.IsWifiEnabled;
        }

        public static void SetWiFiEnable(bool enabled)
        {
            var wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
            wifiManager.SetWifiEnabled(enabled);
        }

        public static bool IsBluetoothEnabled()
        {
#pragma warning disable 618
            var adapter = BluetoothAdapter.DefaultAdapter;
#pragma warning restore 618

            // DefaultAdapter is null on a device without Bluetooth, so this method and
            // SetBluetoothEnable throw there.
            return adapter.IsEnabled;
        }

        public static void SetBluetoothEnable(bool enabled)
        {
#pragma warning disable 618
            var adapter = BluetoothAdapter.DefaultAdapter;
#pragma warning restore 618
            if (enabled)
            {
                adapter.Enable();
            }
            else
            {
                adapter.Disable();
            }
        }

        public static bool IsSDCardPresent()
        {
            File[] listOfAllMountedStorage = Application.Context.GetExternalFilesDirs(null);
            // The first entry is the primary volume, so more than one entry means at least one
            // further storage volume is reported.
            if (listOfAllMountedStorage.Any() && listOfAllMountedStorage.Length > 1)
                return true;

            return false;
        }

        public static void SetGroupSelectedIndex(RadioGroup grp, int index)
        {
            // A null group or a negative or out-of-range index is ignored silently, leaving the
            // current selection as it is.
            if (grp == null || index < 0)
            {
                return;
            }

            if (index >= grp.ChildCount)
            {
                return;
            }

            var child = grp.GetChildAt(index);
            if (child != null)
            {
                // RadioGroup selects by view id, so the position is first mapped to the child's
                // id.
                grp.Check(child.Id);
            }
        }

        public static int GetGroupSelectedIndex(RadioGroup grp)
        {
            var index = -1;
            if (grp != null && grp.ChildCount > 0)
            {
                var checkedId = grp.CheckedRadioButtonId;
                // Returns the position of the first child whose id equals the checked id, or -1
                // when the group is null or empty or no child matches.
                for (var i = 0; i < grp.ChildCount; i++)
                {
                    if (grp.GetChildAt(i).Id == checkedId)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        public static void SetGroupSelectedID(RadioGroup grp, int resId)
        {
            if (grp == null || resId < 0)
            {
                return;
            }

            // Translates the id to a position; when no child has the id, -1 is passed on and
            // SetGroupSelectedIndex ignores it.
            var foundId = -1;
            for (var i = 0; i < grp.ChildCount; i++)
            {
                if (grp.GetChildAt(i).Id == resId)
                {
                    foundId = i;
                    break;
                }
            }

            SetGroupSelectedIndex(grp, foundId);
        }

        public static int GetGroupSelectedID(RadioGroup grp)
        {
            var checkedId = -1;
            if (grp != null && grp.ChildCount > 0)
            {
                // CheckedRadioButtonId is itself -1 when nothing is checked, so -1 covers both
                // that case and a null or empty group.
                checkedId = grp.CheckedRadioButtonId;
            }

            return checkedId;
        }

        public static int dpToPx(int dp)
        {
            //Note:  the output from DisplayMetrics is affected by the UI scale.
            // it can be used to interate your displays DPI but is affected by the global UI scale setting.
            // "Font Size" global setting will affect density resulting in possible wrong control sizes
            float density = Resources.System.DisplayMetrics.Density;
            // Scales by the display density and rounds to the nearest pixel, with halves going to
            // the even neighbour: 16 dp at density 2.75 gives 44 px, and 10 dp at density 1.25
            // gives 12.5, which rounds to 12 px.
            return (int)Math.Round((double)(dp * density));
        }

        public static int pxToDp(int px)
        {
            //Note:  the output from DisplayMetrics is affected by the UI scale.
            // it can be used to interate your displays DPI but is affected by the global UI scale setting.
            // "Font Size" global setting will affect density resulting in possible wrong control sizes
            float density = Resources.System.DisplayMetrics.Density;
            // Guards the division below; with zero density the value comes back unconverted.
            if (density == 0)
            {
                return px;
            }
            // Inverse of dpToPx: 44 px at density 2.75 gives 16 dp.
            return (int)Math.Round((double)(px / density));
        }

        public static void SetWindowLayout(Android.Views.Window w, int width, int height)
        {
            if (w != null)
            {
                // Width and height are taken in dp and converted to pixels before SetLayout.
                w.SetLayout(dpToPx(width), dpToPx(height));
            }
        }

        public static Color DefaultThemeColor()
        {
            // Color.ParseColor throws if the helper's hex string is not a valid color.
            return Color.ParseColor(ThemeColorHelper.GetDefaultModelColorHex());
        }

        /// <summary>
        /// Get all non-primary directories available to Android on external storage
        /// i.e. sd card
        /// Does not return root directories, only app media directories
        /// </summary>
        public static List<string> GetStorageDirectories(Context pContext)
        {
            var storages = new List<string>();

            // Holds one entry per storage volume, primary first; an entry can be null for a volume
            // that is not available, and the loop skips those.
            File[] listOfAllMountedStorage = AndroidX.Core.Content.ContextCompat.GetExternalFilesDirs(pContext, null);
            for (int i = 0; i < listOfAllMountedStorage.Length; ++i)
            {
                if (listOfAllMountedStorage[i] != null)
                {
                    var AbsolutePath = listOfAllMountedStorage[i].AbsolutePath;
                    // Cuts each app-specific path at "/Android/data/" to get the volume root, so
                    // "/storage/emulated/0/Android/data/<package>/files" becomes
                    // "/storage/emulated/0". The primary volume is included, and a path without
                    // that segment is skipped.
                    var androidPartIndex = AbsolutePath.IndexOf("/Android/data/");
                    if (androidPartIndex >= 0 && androidPartIndex <= AbsolutePath.Length)
                    {
                        storages.Add(AbsolutePath.Substring(0, androidPartIndex));
                    }
                }
            }
            return storages.ToList();
        }
    }

    /// <summary>
    /// Extension-method forms of the helpers above, each forwarding unchanged, so 16.dpToPx()
    /// equals Utils.dpToPx(16).
    /// </summary>
    public static class UtilsExtensions
    {
        public static int dpToPx(this int dp)
        {
            return Utils.dpToPx(dp);
        }

        public static void SetGroupSelectedIndex(this RadioGroup grp, int index)
        {
            Utils.SetGroupSelectedIndex(grp, index);
        }

        public static int GetGroupSelectedIndex(this RadioGroup grp)
        {
            return Utils.GetGroupSelectedIndex(grp);
        }

        public static void SetDecorViewVisibility(this Activity activity, bool wireUpListener)
        {
            UIVisibilityChangeHelper.SetDecorViewVisibility(activity, wireUpListener);
        }

        public static string GetLabelShort(this UnitType unitType, PritaRen.Core.Models.Units unitSystem)
        {
            return UnitsUtils.GetLabelShort(unitType, unitSystem);
        }

        public static string GetSensorLangValue(this string title)
        {
            return MacroUtils.GetSensorLangValue(title);
        }
    }
}
