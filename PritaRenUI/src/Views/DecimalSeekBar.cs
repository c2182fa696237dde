/*
 * Wraps an inflated SeekBar so that it edits a decimal value with a fixed number of fractional
 * digits. The value is scaled by a multiplier of 10^digits, and the seek bar's progress covers the
 * scaled range from minimum to maximum. Setting Value moves the seek bar. Each ProgressChanged
 * from the seek bar recomputes the value from the progress and publishes it, together with the
 * change since the last value set in code and a from-user flag. OnFinishInflate must find the seek
 * bar before SetRange or Value are used, since both touch it.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Utils;
using _Microsoft.Android.Resource.Designer;
using Math = System.Math;

namespace PritaRen.UI.Views
{
    public class DecimalSeekBar : LinearLayout
    {
        private double _value;
        /// <summary>
        /// Updated only by the Value setter, so the deltas from user drags are measured against the
        /// last value set in code.
        /// </summary>
        private double _previousValue; // Event Manager provides outdated value
        private SeekBar _seekBar;
        private int _numDigits;
        private int _intMin;
        private int _intMax;
        private double _multiplier = 1;
        private double _min;
        private double _max;

        private readonly Subject<ValueChangedEventArgs> _valueSubject;

        public IObservable<ValueChangedEventArgs> ValueObservable => _valueSubject.AsObservable();

        public int NumDigits 
            { 
                get => _numDigits;
                private set => _numDigits = value;
            }

        public double MinimumValue 
            { 
                get => _min;
                private set => _min = value;
            }

        public double MaximumValue
            {
                get => _max;
                private set => _max = value;
            }


        public double Value
        {
            get => _value;
            set
            {
                _previousValue = _value;
                _value = value;
                UpdateControlWithNewValue();
            }

        }

        /// <summary>
        /// Casting truncates toward zero: with 1 digit, 1.29 gives 12. The setter divides by the
        /// multiplier, so 12 becomes 1.2.
        /// </summary>
        public int IntValue
        {
            get
            {
                return (int)(Value * _multiplier);
            }
            set
            {
                Value = value / _multiplier;
            }
        }

        public DecimalSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _valueSubject = new Subject<ValueChangedEventArgs>();

            InitializeViews(context);
        }

        /// <summary>
        /// Example: SetRange(0.5, 2.5, 1) gives a multiplier of 10, scaled bounds of 5 and 25, and
        /// a seek bar Max of 20. Value is not re-applied here.
        /// </summary>
        public void SetRange(double min, double max, int numDigits)
        {
            MinimumValue = min;
            MaximumValue = max;

            NumDigits = numDigits;

            UpdateInternals();
        }

        private void InitializeViews(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.DecimalSeekBar, this);
        }

        private int ValueToProgress(double value)
        {
            int intValue = (int)(_value * _multiplier);
            return MathUtils.Interpolate(0, _seekBar.Max, _intMin, _intMax, intValue);
        }

        private double ProgressToValue(int progress)
        {
            return MathUtils.Interpolate(_intMin, _intMax, 0, _seekBar.Max, progress) / _multiplier;
        }

        private void UpdateControlWithNewValue()
        {
            var progress = ValueToProgress(_value);
            _seekBar.Progress = progress;
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            // _seekBar must be found before SetRange, because its UpdateInternals sets the seek
            // bar's Max. Handlers are registered before the first Value assignment so that this
            // assignment can reach subscribers.
            FindControls();
            RegisterEventHandlers();

            SetRange(0, 100, 0);
            InitializeValue();
        }

        private void InitializeValue()
        {
            _previousValue = 0; // Prevent delta from being null or NaN
            Value = 0;
        }

        private void UpdateInternals()
        {
            _multiplier = Math.Pow(10, _numDigits);

            // Math.Pow(10, n) reaches 0 only when a very negative digit count underflows. The
            // guard keeps the divisions by _multiplier from producing infinities.
            if (_multiplier == 0)
                _multiplier = 1;

            _intMax = (int) (_max * _multiplier);
            _intMin = (int) (_min * _multiplier);

            var range = (_intMax - _intMin);

            _seekBar.Max = range;
        }

        private void FindControls()
        {
            _seekBar = FindViewById<SeekBar>(Resource.Id.internalSlider);
        }

        private void RegisterEventHandlers()
        {
            _seekBar.ProgressChanged += (sender, args) =>
            {
                // _value is set directly rather than through Value, so _previousValue stays
                // unchanged and the seek bar is not written back. The value is quantized to the
                // seek bar's integer steps.
                _value = ProgressToValue(_seekBar.Progress);
                _valueSubject.OnNext(new ValueChangedEventArgs
                {
                    Value = Value,
                    FromUser = args.FromUser,
                    Delta = Value - _previousValue
                });
            };
        }

        public class ValueChangedEventArgs
        {
            public double Value { get; set; }
            public double Delta { get; set; }
            public bool FromUser { get; set; }
        }
    }
}
