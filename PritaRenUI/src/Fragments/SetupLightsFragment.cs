/*
 * Shows and edits two lights, the flashlight and the lightbar, each with an on/off switch and an
 * "off after" spinner, plus a lightbar colour swatch. OnCreateView finds the controls, fills both
 * spinners from the same OffAfterTimes array, copies the current state into them under the
 * _inUpdate guard, then attaches control handlers and subscribes to the lighting manager's two
 * timer events. Flashlight on/off state is read from and written to the lighting manager, while
 * the lightbar's enabled flag is kept on the view model's current model. When a manager timer
 * elapses, the matching switch and spinner are refreshed on the UI thread, and OnDestroyView
 * unsubscribes from both timer events.
 */
using Android.Views;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using System;
using Android.Widget;
using AndroidX.Fragment.App;
using Android.Graphics;
using PritaRen.Core.Services;
using static PritaRen.Core.Globals;
using Java.Lang;
using Android.App;

namespace PritaRen.UI.Fragments
{
    public class SetupLightsFragment : PritaRenFragmentBase<SetupLightsViewModel>
    {
        /// <summary>
        /// Resolved once from the IoC container in the constructor and used for flashlight state,
        /// both timers and the timer-elapsed events.
        /// </summary>
        private LightingManager _lightManager;
        public SetupLightsFragment(string jsonParams) : base(jsonParams)
        {
            _lightManager = IoC.Resolve<LightingManager>();
        }

        private Android.Widget.Switch _flashlightSwitch;
        private Android.Widget.Spinner _flashlightOffAfterSpinner;
        private Android.Widget.Switch _lightbarSwitch;
        private Android.Widget.Spinner _lightbarOffAfterSpinner;
        private Android.Widget.Button _colorButton;
        private Android.Widget.ImageView _colorBkgView;
        /// <summary>
        /// True while ApplySettings pushes stored state into the controls; every control handler
        /// returns at once while it is set, so filling the controls does not call back into the
        /// lighting manager or the model.
        /// </summary>
        private bool _inUpdate;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = inflater.Inflate(Resource.Layout.SetupLights, null);

            // FindControls must run first because every later step dereferences the control
            // fields. ApplySettings runs before RegisterEventHandlers, so the initial values are
            // set before any control handler is attached.
            FindControls(MainView);
            SetupSpinners();
            ApplySettings();
            RegisterEventHandlers();
            WireEvents();
            return MainView;
        }

        public override void OnDestroyView()
        {
            // Removes the fragment's handlers from the lighting manager, so timer events stop
            // reaching controls whose view has been destroyed.
            UnWireEvents();
            base.OnDestroyView();

        }

        protected void WireEvents()
        {
            _lightManager.FlashlightTimerElapsed +=HandleFlashlightTimerElapsed;
            _lightManager.LightbarTimerElapsed +=HandleLightbarTimerElapsed;
        }

        protected void UnWireEvents()
        {
            _lightManager.FlashlightTimerElapsed -=HandleFlashlightTimerElapsed;
            _lightManager.LightbarTimerElapsed -=HandleLightbarTimerElapsed;
        }

        private void HandleLightbarTimerElapsed(object sender, EventArgs e)
        {

            // The update is posted to the application's synchronization context, so the controls
            // are changed on the UI thread whatever thread raises the timer event.
            Application.SynchronizationContext.Post(_ =>
            {
                // The lightbar switch is restored from the model's LightbarSettings.Enabled rather
                // than from the manager, matching how the lightbar switch handler stores it.
                _lightbarSwitch.Checked = ViewModel.CurrentModel.LightbarSettings.Enabled;

                // The current timeout enum is cast to int and used directly as a spinner position,
                // so the order of the OffAfterTimes entries must match the LightingTimeout values.
                int newIndex = (int)_lightManager.GetCurrentLightbarTimer();
                _lightbarOffAfterSpinner.SetSelection(newIndex);
                _lightbarOffAfterSpinner.Enabled = _lightbarSwitch.Checked;
            }, null);

           
        }

        private void HandleFlashlightTimerElapsed(object sender, EventArgs e)
        {
           
            Application.SynchronizationContext.Post(_ =>
            {
                // Unlike the lightbar, the flashlight's state comes from the manager, and the
                // spinner is enabled only while the flashlight is on.
                var engaged = _lightManager.GetFlashlightState();
                _flashlightSwitch.Checked = engaged;

                int newIndex = (int)_lightManager.GetCurrentFlashlightTimer();
                _flashlightOffAfterSpinner.SetSelection(newIndex);
                _flashlightOffAfterSpinner.Enabled = engaged;
            }, null);
        }

        private void FindControls(View view)
        {
            _flashlightSwitch = view.FindViewById<Android.Widget.Switch>(Resource.Id.FlashlightSwitch);
            _flashlightOffAfterSpinner = view.FindViewById<Android.Widget.Spinner>(Resource.Id.FlashlightOffAfterSpinner);
            _lightbarSwitch = view.FindViewById<Android.Widget.Switch>(Resource.Id.LightbarSwitch);
            _lightbarOffAfterSpinner = view.FindViewById<Android.Widget.Spinner>(Resource.Id.LightbarOffAfterSpinner);
            _colorButton = view.FindViewById<Android.Widget.Button>(Resource.Id.LightbarColorButton);
            _colorBkgView = view.FindViewById<Android.Widget.ImageView>(Resource.Id.LightbarColor);
        }

        private void SetupSpinners()
        {
            // FLashlight spinner

            var flashlightListAdapter = ArrayAdapter.CreateFromResource(_flashlightOffAfterSpinner.Context, Resource.Array.OffAfterTimes, Resource.Layout.WidgetSpinnerItem);
            // Both spinners use the same entry layout but a narrow drop-down layout, and both
            // start at position 0 until ApplySettings selects the stored timeout.
            flashlightListAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDownNarrow);
            _flashlightOffAfterSpinner.Adapter = flashlightListAdapter;
            _flashlightOffAfterSpinner.SetSelection(0);

            //Lightbar spinner

            var lightbarListAdapter = ArrayAdapter.CreateFromResource(_lightbarOffAfterSpinner.Context, Resource.Array.OffAfterTimes, Resource.Layout.WidgetSpinnerItem);
            lightbarListAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDownNarrow);
            _lightbarOffAfterSpinner.Adapter = lightbarListAdapter;
            _lightbarOffAfterSpinner.SetSelection(0);

        }

        /// <summary>
        /// Copies the manager's flashlight state and timers and the model's lightbar flag into the
        /// controls. The two spinners are enabled only when their light is on. The swatch is also
        /// refreshed from Color0Hex.
        /// </summary>
        private void ApplySettings()
        {
            _inUpdate = true;
            var engaged = _lightManager.GetFlashlightState();

            _flashlightSwitch.Checked = engaged;
            int newIndex = (int)_lightManager.GetCurrentFlashlightTimer();
            _flashlightOffAfterSpinner.SetSelection(newIndex);
            _flashlightOffAfterSpinner.Enabled = engaged;

            var lightbarEngaged = ViewModel.CurrentModel.LightbarSettings.Enabled;
            _lightbarSwitch.Checked = lightbarEngaged;
            newIndex = (int)_lightManager.GetCurrentLightbarTimer();
            _lightbarOffAfterSpinner.SetSelection(newIndex);
            _lightbarOffAfterSpinner.Enabled = _lightbarSwitch.Checked;

            UpdateLightbarColorButton();
            _inUpdate = false;
        }

        private void RegisterEventHandlers()
        {
            _flashlightSwitch.CheckedChange += (s, e) =>
            {
                if (_inUpdate) return;

                var engaged = _flashlightSwitch.Checked;
                // Turning the flashlight on or off goes straight to the manager. The spinner is
                // then re-read from the manager's current timer, so it shows whatever timeout the
                // manager now reports.
                _lightManager.SetFlashlightState(engaged);

                int newIndex = (int)_lightManager.GetCurrentFlashlightTimer();
                _flashlightOffAfterSpinner.SetSelection(newIndex);
                _flashlightOffAfterSpinner.Enabled = engaged;
            };

            _flashlightOffAfterSpinner.ItemSelected += (s, a) =>
            {
                if (_inUpdate) return;

                // The spinner position is cast to LightingTimeout. If reading the item or its
                // position throws, the value falls back to Never with empty text. Never starts no
                // timer and shows no toast. Any other value starts the flashlight timer and shows
                // a long toast that includes the selected entry's text.
                if (_lightManager != null)
                {
                    LightingTimeout timerValue = LightingTimeout.Never;

                    string timerText = string.Empty;
                    try
                    {
                        timerText = (string)_flashlightOffAfterSpinner.SelectedItem;
                        timerValue = (LightingTimeout)_flashlightOffAfterSpinner.SelectedItemPosition;
                    }
                    catch (System.Exception)
                    {
                        timerValue = LightingTimeout.Never;
                        timerText = string.Empty;
                    }


                    if (timerValue != LightingTimeout.Never)
                    {
                        _lightManager.StartFlashlightTimer(timerValue);

                        var fmt = base.Resources.GetString(Resource.String.Msg_FlashlightEnabled, timerText);
                        Android.Widget.Toast.MakeText(Android.App.Application.Context, fmt, Android.Widget.ToastLength.Long).Show();

                    }                   
                }
            };
         
            _lightbarSwitch.CheckedChange += (s, e) =>
            {
                if (_inUpdate) return;

                var engaged = _lightbarSwitch.Checked;
                _lightbarOffAfterSpinner.Enabled = engaged;

                // Only the model flag is written here; the lightbar itself is not switched through
                // the manager.
                ViewModel.CurrentModel.LightbarSettings.Enabled = engaged;

                // Switching the lightbar off cancels its timer and moves the spinner back to the
                // first entry.
                if (!engaged)
                {
                    _lightManager.CancelLightbarTimer();
                    _lightbarOffAfterSpinner.SetSelection(0);
                }

                _lightbarOffAfterSpinner.Enabled = engaged;
            };

            _lightbarOffAfterSpinner.ItemSelected += (s, a) =>
            {
                if (_inUpdate) return;

                // Follows the same rules as the flashlight spinner, but starts the lightbar timer
                // and uses the lightbar message. This handler has no null check on the manager.
                LightingTimeout timerValue = LightingTimeout.Never;

                string timerText = string.Empty;
                try
                {
                    timerText = (string)_lightbarOffAfterSpinner.SelectedItem;
                    timerValue = (LightingTimeout)_lightbarOffAfterSpinner.SelectedItemPosition;
                }
                catch (System.Exception)
                {
                    timerValue = LightingTimeout.Never;
                    timerText = string.Empty;
                }


                if (timerValue != LightingTimeout.Never)
                {
                    _lightManager.StartLightbarTimer(timerValue);

                    var fmt = base.Resources.GetString(Resource.String.Msg_LightbarEnabled, timerText);
                    Android.Widget.Toast.MakeText(Android.App.Application.Context, fmt, Android.Widget.ToastLength.Long).Show();

                }
            };

            _colorButton.Click += (s, e) =>
            {
                // The palette dialog opens on the current Color0Hex. Only a Button0 result is
                // applied; any other result leaves the colours unchanged.
                var dlg = new DialogColorPaletteFragment(ViewModel.CurrentModel.LightbarSettings.Color0Hex);

                dlg.Dismissed += (result) =>
                {
                    if (result.Result == DialogButtonResult.Button0)
                    {
                        // The single colour picked is written to both Color0Hex and Color1Hex,
                        // then the swatch is repainted from Color0Hex.
                        ViewModel.CurrentModel.LightbarSettings.Color0Hex = result.SelectedColorHex;
                        ViewModel.CurrentModel.LightbarSettings.Color1Hex = result.SelectedColorHex;

                        UIVisibilityChangeHelper.SetDecorViewVisibility(this.Activity, false);
                        UpdateLightbarColorButton();
                    }
                };

                dlg.Show(this.Activity.SupportFragmentManager, "ColorsDialog");
            };
        }

        private void UpdateLightbarColorButton()
        {
            // Color.ParseColor accepts "#RRGGBB" or "#AARRGGBB" strings and throws for anything it
            // cannot parse, so Color0Hex must hold a value in one of those forms.
            var hex = Color.ParseColor(ViewModel.CurrentModel.LightbarSettings.Color0Hex);
            _colorBkgView.SetBackgroundColor(hex);
        }
    }
}
