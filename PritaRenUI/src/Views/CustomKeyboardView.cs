/*
 * Keyboard view that stores the canvas from its latest draw in a static field, shared by every
 * instance and replaced on each draw.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.InputMethodServices;
using Android.Util;

namespace PritaRen.UI.Views
{
  class CustomKeyboardView : KeyboardView
  {
    #region Static Fields
    public static Canvas canvas;
    #endregion

    #region Constructor
    public CustomKeyboardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    #endregion

    #region Public methods
    public override void OnDraw(Canvas _canvas)
    {
      base.OnDraw(_canvas);
      canvas = _canvas;
    }
    #endregion
  }
}
