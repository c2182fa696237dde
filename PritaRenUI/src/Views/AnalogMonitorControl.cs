/*
 * Shows one analog channel as a labeled slider with min and max text labels, filled from the
 * layout resource in the constructor. Update may be called from any thread because it posts its
 * view changes to the UI thread, while SetComplete and ResetChannel change the slider directly.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Views
{
    public class AnalogMonitorControl : LinearLayout
    {
        #region Vars

        TextView _maxLabel;
        TextView _minLabel;
        CustomProgressBar _slider;
        /// <summary>
        /// Records the last state applied, so SetComplete recolors the track only when the state
        /// actually changes.
        /// </summary>
        bool _isComplete;

        #endregion

        #region Construction/Destruction
        public AnalogMonitorControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitializeViews(context);
            SetupChannel();
        }

        void InitializeViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.AnalogMonitorControl, this);

            _maxLabel = FindViewById<TextView>(Resource.Id.MaxValue);
            _minLabel = FindViewById<TextView>(Resource.Id.MinValue);
            _slider = FindViewById<CustomProgressBar>(Resource.Id.ChannelMonitorSlider);

            _slider.ShouldDrawLabel = true;
        }

        #endregion

        #region Updates
        
        /// <summary>
        /// Only the labels show min and max; the slider range stays at 0 to 16000 from
        /// SetupChannel, so current is placed on that fixed scale.
        /// </summary>
        public void Update(int min, int current, int max)
        {
            Application.SynchronizationContext.Post(_ =>
            {
                _maxLabel.Text = $"{max}";
                _minLabel.Text = $"{min}";
                _slider.Progress = current;
            }, null);
        }

        public bool IsComplete()
        {
            return _isComplete;
        }

        /// <summary>
        /// Repeating the current state returns early without touching the track color.
        /// </summary>
        public void SetComplete(bool complete)
        {
            if (complete == _isComplete)
                return;

            _slider.SetTrackColor(complete ? "#47CA06" : "#CDCDCD");
            
            _isComplete = complete;
        }

        #endregion

        public void ResetChannel()
        {
            this.SetComplete(false);
            this.SetupChannel();
        }

        /// <summary>
        /// Restores the fixed 0 to 16000 slider range that Update positions current against.
        /// </summary>
        private void SetupChannel()
        {
            _slider.MinPosition = 0;
            _slider.MaxPosition = 16000;
        }
    }
}
