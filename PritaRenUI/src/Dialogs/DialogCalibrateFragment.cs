/*
 * Hosts a calibration view in a dialog and decides whether its result may be saved. The view
 * raises OnOkToSave with a flag array, and the handler copies it and turns the save button green
 * only when the first two flags are true, grey otherwise. The handler reads _saveBtn and both
 * backgrounds, which SetupButtons fills in right after the handler is wired in OnCreateView. Both
 * buttons end in Dismiss(bool), which first tells the view to stop calibrating, passing whether to
 * keep the result, and then closes the dialog.
 */
using System;
using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using PritaRen.Core;
using PritaRen.Core.Telemetry;
using PritaRen.UI.Views;
using Microsoft.Maui;
using Color = Android.Graphics.Color;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Content.Res;
using Android.Views;
using Android.Graphics;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace PritaRen.UI.Dialogs
{
    public class DialogCalibrateFragment : DialogFragment
    {
        private Drawable _greyBtnBackground;
        private Drawable _greenBtnBackground;

        private NewCalibrationView _calibView;
        private Button _cancelBtn;
        private Button _saveBtn;

        /// <summary>
        /// Copy of the last flags reported by the calibration view; null until the first OnOkToSave
        /// event, which IsComplete treats as not ready.
        /// </summary>
        private bool[] _okToSave;

        public DialogCalibrateFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Copies the activity's system UI visibility flags onto the dialog window so the
            // dialog shows or hides the same system bars as the screen behind it.
            Dialog.Window.DecorView.SystemUiVisibility = ((Android.App.Activity)Activity).Window.DecorView.SystemUiVisibility;

            View view = inflater.Inflate(Resource.Layout.DialogCalibrate, container, false);

            _calibView = view.FindViewById<NewCalibrationView>(Resource.Id.CalibrateView);
            WireEventHandlers();

            SetupButtons(view);

            return view;
        }

        /// <summary>
        /// True only when flags exist and entries 0 and 1 are both set; an array shorter than two
        /// throws inside the try and yields false.
        /// </summary>
        private bool IsComplete()
        {
            bool result = false;
            try
            {
                if (_okToSave != null)
                {
                    if (_okToSave[0] && _okToSave[1])
                    {
                        result = true;
                    }
                }
            }
            catch (Exception){ result = false; }

            return result;
        }


        private void WireEventHandlers()
        {
            _calibView.OnOkToSave += (s, args) =>
            {
                // Clones the array so later changes the view makes to its own array don't alter
                // the state stored here.
                _okToSave = (bool[])args.OkToSave.Clone();
                if (IsComplete())
                {
                    _saveBtn.Background = _greenBtnBackground;
                }
                else
                {
                    _saveBtn.Background = _greyBtnBackground;
                }
            };
        }

        private void SetupButtons(View view)
        {
            _cancelBtn = view.FindViewById<Button>(Resource.Id.DialogCancelButton);
            _cancelBtn.Click += (sender, e) => Dismiss(false);

            _saveBtn = view.FindViewById<Button>(Resource.Id.DialogOkButton);
            // Save always closes the dialog, but passes true only when calibration is complete, so
            // an incomplete calibration is stopped without keeping its result.
            _saveBtn.Click += (sender, e) => Dismiss(IsComplete());

            // The layout's own background serves as the green ready look; the grey drawable
            // replaces it until the view reports completion.
            _greenBtnBackground = _saveBtn.Background;
            _greyBtnBackground = Resources.GetDrawable(Resource.Drawable.WidgetButtonGreyHalf, null);
            _saveBtn.Background = _greyBtnBackground;
        }

        public void Dismiss(bool okToSave)
        {
            _calibView.StopCalibration(okToSave);
            Dismiss();
        }
    }
}
