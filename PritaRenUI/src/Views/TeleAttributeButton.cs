/*
 * Shows a telemetry attribute on a button and lets the user pick another one from a dialog. A
 * click opens the selection dialog seeded with the current attribute. Only an OK result is written
 * back through SelectedAttribute, which relabels the button and raises SelectionChanged.
 */
using Android.Content;
using Android.Content.Res;
using Android.Widget;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Dialogs;
using System;
using AndroidX.Fragment.App;
using PritaRen.Core.Telemetry;

namespace PritaRen.UI.Views
{
    public class TeleAttributeButton : Button
    {
        private TeleAttributes _attribute;
        private TelemetryDefaults _teleDefaults;
        public event EventHandler SelectionChanged;

        public TeleAttributeButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            this.Click += HandleClick;
            _teleDefaults = TelemetryDefaults.GetInstance();
        }

        public TeleAttributes SelectedAttribute
        {
            get => _attribute;
            // Runs on every assignment, equal value or not, so programmatic sets also raise
            // SelectionChanged.
            set
            {
                _attribute = value;
                SetButtonText();
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void HandleClick(object sender, EventArgs e)
        {
            DialogTeleAttributeSelectFragment dlg = new DialogTeleAttributeSelectFragment(_attribute);
            dlg.Dismissed += (args) =>
            {
                if (args.Result == DialogResultEnum.ok)
                {
                    SelectedAttribute = args.SelectedAttribute;
                }
            };
            // The hosting context has to be a FragmentActivity, because the dialog is shown
            // through its support fragment manager.
            dlg.Show((Context as FragmentActivity).SupportFragmentManager, "TeleAttributeSelectDialog");
        }

        private void SetButtonText()
        {
            // Without the defaults instance, the enum member's own name is shown.
            if (_teleDefaults == null)
            {
                Text = $"{_attribute}";
            }
            else
            {
                Text = _teleDefaults.GetDisplayName(_attribute);
            }
        }
    }
}
