/*
 * A labelled monitor bar that inflates its own layout. OnFinishInflate finds its label, value text
 * and CustomProgressBar, and sets the bar's range to -150..150. CurrentPercent writes the number
 * to both the bar and the value text as "value%". Until the views are found, Title and
 * CurrentPercent ignore writes and return empty text or 0.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace PritaRen.UI.Views
{
    public class VerticalMonitorSlider : LinearLayout
    {
        public const int MaxMonitorValue = 150;
        public const int MinMonitorValue = -150;

        private TextView _labelText;
        private TextView _valueText;
        private CustomProgressBar _progressBar;

        public string Title
        {
            get
            {
                if (_labelText == null) return String.Empty;
                return _labelText.Text;
            }
            set
            {
                if (_labelText != null)
                {
                    _labelText.Text = value;
                }
            }
        }

        public int CurrentPercent
        {
            get
            {
                if (_progressBar != null)
                {
                    return _progressBar.Progress;
                }
                return 0;
            }
            set
            {
                if (_progressBar != null)
                {
                    _progressBar.Progress = value;
                }
                if (_valueText != null)
                {
                    // The value is written unchanged to both views, so -40 shows as "-40%".
                    _valueText.Text = $"{value}%";
                }
            }
        }

        public VerticalMonitorSlider(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Attaches the inflated layout as children of this control, so the FindViewById calls
            // in FindViews search it.
            LayoutInflater.FromContext(context).Inflate(Resource.Layout.VerticalMonitorSlider, this, true);
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            FindViews();
        }

        protected void FindViews()
        {
            _labelText = FindViewById<TextView>(Resource.Id.LabelText);
            _progressBar = FindViewById<CustomProgressBar>(Resource.Id.ProgressBar);
            // Configured right after lookup, so any CurrentPercent write after inflation lands on
            // the -150..150 scale.
            _progressBar.MaxPosition = VerticalMonitorSlider.MaxMonitorValue;
            _progressBar.MinPosition = VerticalMonitorSlider.MinMonitorValue;

            _valueText = FindViewById<TextView>(Resource.Id.ValueText);
        }

    }
}
