/*
 * BaseDialog shows its window without focus, copies the hosting activity's system UI visibility
 * onto it, then makes it focusable again. BaseDialogFragment supplies that dialog and gives
 * subclasses one way to close with a result. DismissAndRaiseEvent fills a typed args object,
 * dismisses, and raises Dismissed with it.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.Fragment.App;
using PritaRen.UI.Activities;

namespace PritaRen.UI.Dialogs
{
    public class DialogResultEventArgs : EventArgs
    {
        public DialogResult Result { get; set; }
    }

    public class BaseDialog : Dialog
    {
        private Activity _activity;

        public BaseDialog(Activity activity, InputMethodManager imm)
            : base(activity)
        {
            _activity= activity;
        }

        public override void Show()
        {
            // The window is not focusable while Show runs and the activity's visibility flags are
            // copied. The flag is cleared only after that copy.
            Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
            base.Show();
            UIVisibilityChangeHelper.SetVisibility(Window.DecorView, UIVisibilityChangeHelper._AW_VIS_NO_STICKY);
            Window.DecorView.SystemUiVisibility = _activity.Window.DecorView.SystemUiVisibility;
            Window.ClearFlags(WindowManagerFlags.NotFocusable);
        }
    }

    public class BaseDialogFragment<T> : AndroidX.Fragment.App.DialogFragment
        where T : DialogResultEventArgs, new()
    {
        public event Action<T> Dismissed;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new BaseDialog(Activity, (InputMethodManager)Activity.GetSystemService(Context.InputMethodService)); // My custom dialog
        }

        /// <summary>
        /// A null args is replaced by a fresh T. Result is set in either case, and the dialog is
        /// dismissed before listeners run, so handlers see it already closing.
        /// </summary>
        protected void DismissAndRaiseEvent(DialogResult result, T args = null)
        {
            if (args == null)
                args = new T();

            args.Result = result;
            Dismiss();
            // With no subscribers the null-conditional call does nothing.
            Dismissed?.Invoke(args);
        }
    }
}
