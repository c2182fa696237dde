/*
 * Keeps an Android activity's system bars hidden. SetDecorViewVisibility applies the base hidden
 * flags to the window's decor view and can install an instance of this class as a listener. That
 * listener reapplies the sticky variant whenever the system changes bar visibility.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace PritaRen.UI
{
  public class UIVisibilityChangeHelper: Java.Lang.Object, View.IOnSystemUiVisibilityChangeListener
  {
    // Defined in https://android.googlesource.com/platform/frameworks/base/+/master/core/java/android/view/View.java
    public static readonly int _AW_VIS_NO_STICKY = 5894;
    /// <summary>
    /// Adds the immersive-sticky bit to the base flags; HiddenUIOptions holds the same value.
    /// </summary>
    public static readonly int _AW_VIS = _AW_VIS_NO_STICKY | ((int) SystemUiFlags.ImmersiveSticky);
    public static readonly int HiddenUIOptions = _AW_VIS;
    View _decorView;

    public static void SetDecorViewVisibility (Activity activity, bool wireUpListener)
    {
      View decorView = activity?.Window?.DecorView;
      if (decorView != null)
      {
        SetVisibility (decorView, _AW_VIS_NO_STICKY);
        if (wireUpListener)
        {
          decorView.SetOnSystemUiVisibilityChangeListener (new UIVisibilityChangeHelper (decorView));
        }
      }
    }

    public UIVisibilityChangeHelper (View decorView)
    {
      _decorView = decorView;
    }

    public void OnSystemUiVisibilityChange ([GeneratedEnum] StatusBarVisibility visibility)
    {
      SetVisibility (_decorView, _AW_VIS);
    }

    public static void SetVisibility (View decorView, int flags)
    {
      // If the view is not already at the sticky flags, a re-apply is posted 250 ms later and the
      // requested flags are set now. For example, a call with the base flags sets them at once;
      // the posted call then sets the sticky flags and posts one more, which finds them in place
      // and stops.
      if (decorView.SystemUiVisibility != (StatusBarVisibility) _AW_VIS)
      {
        // some delay seems to be needed if called from OnSystemUiVisibilityChange otherwise it,
        // especially hideSoftInput(200ms) do not work well.
        decorView.PostDelayed (() => SetVisibility (decorView, _AW_VIS), 250);
      }

      decorView.SystemUiVisibility = (StatusBarVisibility) flags;
    }
  }
}
