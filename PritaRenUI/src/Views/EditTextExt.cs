using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace PritaRen.UI.Views
{
    /// <summary>
    /// Text box that hides the system navigation bar when it loses focus, on Back, or on a Done or
    /// Next action.
    /// </summary>
    public class EditTextExt : EditText
    {
        public EditTextExt(Context context) : base(context)
        {
        }

        public EditTextExt(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditTextExt(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public EditTextExt(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Listens for focus change so it can hide the navbar
        /// </summary>
        /// <param name="gainFocus"></param>
        /// <param name="direction"></param>
        /// <param name="previouslyFocusedRect"></param>
        protected override void OnFocusChanged(
            bool gainFocus,
            [GeneratedEnum] FocusSearchDirection direction,
            Rect previouslyFocusedRect)
        {
            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
            if (!gainFocus)
            {
                HideNavbar();
            }
        }

        /// <summary>
        /// hides the bottom navbar
        /// </summary>
        private void HideNavbar()
        {
            Activity? ownerActivity = GetActivity();
            if (ownerActivity != null)
            {
                UIVisibilityChangeHelper.SetDecorViewVisibility(ownerActivity, false);
            }
        }

        /// <summary>
        /// Gets the activity that invoked this
        /// </summary>
        /// <returns></returns>
        private Activity? GetActivity()
        {
            // Walks the ContextWrapper chain, because a view's context may wrap the activity
            // instead of being it. Returns null when no activity is found.
            for (Context? context = Context; context is ContextWrapper; context = ((ContextWrapper)context).BaseContext)
            {
                if (context is Activity)
                {
                    return (Activity)context;
                }
            }
            return null;
        }

        /// <summary>
        /// Action to perform when the back button is press
        /// </summary>
        /// <param name="keyCode"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Checked before the IME consumes Back, which may only close the keyboard.
            if (e.KeyCode == Keycode.Back) HideNavbar();
            return base.OnKeyPreIme(keyCode, e);
        }

        /// <summary>
        /// Action to perform when the keyboard action button is clicked
        /// </summary>
        /// <param name="actionCode"></param>
        public override void OnEditorAction([GeneratedEnum]ImeAction actionCode)
        {
            if (actionCode == ImeAction.Done || actionCode == ImeAction.Next)
            {
                HideNavbar();
            }
            base.OnEditorAction(actionCode);
        }

        /// <summary>
        /// Used to set the character limit of the edittext box
        /// </summary>
        /// <param name="maxLength"></param>
        public void SetMaxLength(int maxLength = 10000) => SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxLength) });

    }
}
