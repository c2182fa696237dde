/*
 * Holds four Android views. NewCalibrationView polls three raw analog inputs on a long-running
 * task and median-filters them. It tracks each channel's min, max and centre in a CalibData,
 * updates the matching AnalogMonitorControl, raises events, and on StopCalibration writes finished
 * channels to ICPService. Index i ties together raw input i, _calibData[i] and _monitors[i], and
 * both arrays must exist before the polling task starts. NonSwipeableDashboardViewPager ignores
 * swipes while Locked, NumericalTextEntry wraps an EditText with range and separator input
 * filters, and PriorityMonitorLine shows one PriorityMonitorData record in five labels.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using PritaRen.Core;
using PritaRen.Core.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PritaRen.UI.Views
{
	public class NewCalibrationView : LinearLayout
	{
		private void FindControls(Android.Views.View view)
		{
			_monitors = new AnalogMonitorControl[3];
			_monitors[0] = view.FindViewById<AnalogMonitorControl>(Resource.Id.ThrottleMonitor);
			_monitors[1] = view.FindViewById<AnalogMonitorControl>(Resource.Id.SteeringMonitor);
			_monitors[2] = view.FindViewById<AnalogMonitorControl>(Resource.Id.KnobMonitor);
		}

		#region Channel Monitoring
		const int FILTER_COUNT = 5;

		short[] _raw1 = new short[FILTER_COUNT];
		short[] _raw2 = new short[FILTER_COUNT];
		short[] _raw3 = new short[FILTER_COUNT];
		int _sampleCount = 0;

		/// <summary>
		/// Loops about every 10 ms until the token is cancelled. Each reading passes through its
		/// channel's 5-entry buffer via MedianFilter, and the first FILTER_COUNT samples only fill
		/// the buffers without being processed. A timeout retries at once and skips the sleep. Any
		/// other service error is rethrown, ends the task, and surfaces from Wait as an
		/// AggregateException.
		/// </summary>
		private void StartMonitoringRawValues(CancellationToken cancelToken)
		{
			var cpService = Globals.IoC.Resolve<ICPService>();
			_rawValuesTask = Task.Factory.StartNew(() =>
			{
				while (cancelToken.IsCancellationRequested == false)
				{
					try
					{
						var v = cpService.GetRadioRawCalibrationInputs();
						++_sampleCount;
						var filteredValues = new short[]
						{
							_raw1.MedianFilter(v[0]),
							_raw2.MedianFilter(v[1]),
							_raw3.MedianFilter(v[2]),
						};
						if (_sampleCount > FILTER_COUNT)
						{
							HandleMonitorRawValuesSet(filteredValues);
						}
						Thread.Sleep(10);
					}
					catch (SG3CPApiException ex)
					{
						if (ex.Error == CPServiceError.ERR_TIMEOUT)
						{
							continue;
						}
						else
						{
							throw;
						}
					}
				}
			}, TaskCreationOptions.LongRunning);
		}

		/// <summary>
		/// Stops and waits for the polling task before touching the shared buffers and CalibData,
		/// so no sample is processed mid-reset; an error that ended the task is swallowed here.
		/// After the reset it forces an OkToSave post so listeners see every channel as not ready.
		/// It then starts a fresh task with a new token.
		/// </summary>
		public void ClearCalibration()
		{
			if (_threadCancelToken != null)
			{
				_threadCancelToken.Cancel();
			}
			try
			{
				_rawValuesTask?.Wait();
			}
			catch (AggregateException)
			{
			}

			_sampleCount = 0;
			for (int i = 0; i < _calibData.Length; ++i)
			{
				_calibData[i].Reset();
			}

			_raw1 = new short[FILTER_COUNT];
			_raw2 = new short[FILTER_COUNT];
			_raw3 = new short[FILTER_COUNT];

			_monitors[0].ResetChannel();
			_monitors[1].ResetChannel();
			_monitors[2].ResetChannel();

			CheckEnableSaveButton(true);

			_threadCancelToken = new CancellationTokenSource();
			StartMonitoringRawValues(_threadCancelToken.Token);
		}

		private CalibData[] _calibData;
		internal enum ECompletionMethod
		{
			CenteredMidPoint,
			MovementBased
		}
		/// <summary>
		/// Holds per-channel calibration state, fed one filtered sample at a time from the polling
		/// task. A channel counts as done only once its values have gone below 7700 and above 9300
		/// and it also passes the completion test of its ECompletionMethod.
		/// </summary>
		internal class CalibData
		{
			private const int MIN_THRESHOLD = 7700;
			private const int MAX_THRESHOLD = 9300;
			private const int HYSTERESIS = 50;

			private bool _prevOkToSave;

			private const int TIME_THRESHOLD = 750;

			private short _prevValue;
			private DateTime _lastChange;

			private ECompletionMethod _completionMethod;

			public EGlueIndex GlueIndex { get; private set; }
			public short Min { get; private set; }
			public short Center { get; private set; }
			public short Max { get; private set; }
			public bool OkToSave { get; private set; }

			public CalibData(EGlueIndex glueIndex, ECompletionMethod method)
			{
				GlueIndex = glueIndex;
				_completionMethod = method;
				Reset();
			}

			/// <summary>
			/// Min starts high and Max at zero so the first sample replaces both. _prevOkToSave
			/// starts true against OkToSave false, so the first CheckOkChanged reports a change.
			/// _prevValue starts outside the usual range so the first sample counts as movement.
			/// </summary>
			public void Reset()
			{
				Min = 16000;
				Max = 0;
				Center = 0;
				OkToSave = false;
				_prevOkToSave = true;
				_prevValue = 17000;
				_lastChange = DateTime.Now;
			}
			/// <summary>
			/// Reports whether OkToSave differs from the previous call, then records it, so each
			/// call consumes the change.
			/// </summary>
			public bool CheckOkChanged()
			{
				bool rv = false;
				if (_prevOkToSave != OkToSave)
				{
					rv = true;
				}
				_prevOkToSave = OkToSave;
				return rv;
			}

			public void ProcessData(short value)
			{
				if (value < Min) { Min = value; }
				if (value > Max) { Max = value; }

				// The done-check runs before _lastChange is refreshed, so it measures time since
				// the previous move. Changes of 50 or less count as no movement and do not restart
				// the timer.
				OkToSave = IsChannelDone(value);

				if (value != _prevValue && Math.Abs(value - _prevValue) > HYSTERESIS)
				{
					_lastChange = DateTime.Now;
					_prevValue = value;
				}
			}

			private bool IsChannelDone(short value)
			{
				bool rv = false;

				if (_completionMethod == ECompletionMethod.CenteredMidPoint)
				{
					// CenteredMidPoint is done while the value lies within 20 % of the span around
					// the midpoint. For example, Min 7000 and Max 10000 give mid 8500 and margin
					// 600, so 7901..9099 qualifies and becomes Center.
					var margin = (double)(Max - Min) * 0.2;
					var mid = (((Max - Min) / 2) + Min);

					if (Min < MIN_THRESHOLD && Max > MAX_THRESHOLD && (value > mid - margin && value < mid + margin))
					{
						Center = value;
						rv = true;
					}
				}
				else
				{
					// MovementBased is done once the value has stayed within the hysteresis band
					// for more than 750 ms, and Center takes the current value. Center keeps its
					// last value if OkToSave later turns false.
					var span = (DateTime.Now - _lastChange).TotalMilliseconds;
					if (Min < MIN_THRESHOLD && Max > MAX_THRESHOLD && span > TIME_THRESHOLD)
					{
						Center = value;
						rv = true;
					}
				}
				return rv;
			}
		}

		/// <summary>
		/// Runs on the polling task's thread, so the monitor updates and OnRawValuesReceived are
		/// called from there rather than from the UI thread.
		/// </summary>
		private void HandleMonitorRawValuesSet(short[] rawValues)
		{
			for (int i = 0; i < _calibData.Length; ++i)
			{
				var raw = rawValues[i];

				_calibData[i].ProcessData(raw);

				_monitors[i].SetComplete(_calibData[i].OkToSave);
				_monitors[i].Update(_calibData[i].Min, raw, _calibData[i].Max);
			}

			CheckEnableSaveButton(false);

			OnRawValuesReceived?.Invoke(this, new Tuple<short, short, short>(rawValues[0], rawValues[1], rawValues[2]));
		}

		public event EventHandler<Tuple<short, short, short>> OnRawValuesReceived;
		#endregion Channel Monitoring

		#region Channel Events
		public class ExSaveArgs
		{
			public bool[] OkToSave;
		}
		public event EventHandler<ExSaveArgs> OnOkToSave;
		/// <summary>
		/// The |= operator evaluates every channel's CheckOkChanged even after a change is found,
		/// which keeps each _prevOkToSave current. The posted action reads OkToSave when it runs on
		/// the UI thread, not when it is queued.
		/// </summary>
		private void CheckEnableSaveButton(bool forcePost)
		{
			bool doPost = forcePost;
			for (int i = 0; i < _calibData.Length; ++i)
			{
				doPost |= _calibData[i].CheckOkChanged();
			}
			if (doPost)
			{
				this.Post(() =>
				{
					var args = new ExSaveArgs();
					args.OkToSave = new bool[_calibData.Length];
					for (int i = 0; i < _calibData.Length; ++i)
					{
						args.OkToSave[i] = _calibData[i].OkToSave;
					}
					OnOkToSave?.Invoke(this, args);
				});
			}
		}
		#endregion Channel Events

		#region Public Interface

		/// <summary>
		/// Cancels and waits for the polling task so CalibData is stable before saving; unlike in
		/// ClearCalibration, an error that ended the task is not caught here. Only channels whose
		/// OkToSave is true are written, with their Min, Max and Center.
		/// </summary>
		public void StopCalibration(bool okToSave)
		{
			if (_threadCancelToken != null)
			{
				_threadCancelToken.Cancel();
			}
			_threadCancelToken = null;

			if (_rawValuesTask != null)
			{
				_rawValuesTask.Wait();
			}
			_rawValuesTask = null;

			if (okToSave)
			{
				var cpService = Globals.IoC.Resolve<ICPService>();

				if (cpService != null)
				{
					for (int i = 0; i < _calibData.Length; ++i)
					{
						if (_calibData[i].OkToSave)
						{
							SollazaLogger.WriteLine($"Saving {_calibData[i].GlueIndex} Calibration: {_calibData[i].Max} {_calibData[i].Min} {_calibData[i].Center}");
							// SetCalibration
							cpService.SetChannelCalibrationValues(_calibData[i].GlueIndex, _calibData[i].Min, _calibData[i].Max, _calibData[i].Center);
						}
					}
				}
			}
		}

		#endregion Public Interface

		CancellationTokenSource _threadCancelToken;
		Task _rawValuesTask;

		#region Constructors
		private Context _context;
		AnalogMonitorControl[] _monitors;
		LayoutInflater _inflater;

		/// <summary>
		/// Inflates the layout, builds the three CalibData entries and finds the monitors before
		/// polling starts, because the first processed sample indexes both arrays.
		/// </summary>
		public NewCalibrationView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_context = context;
			_inflater = LayoutInflater.FromContext(context);
			_view = _inflater.Inflate(Resource.Layout.NewCalibrationView, this, true);
			_threadCancelToken = new CancellationTokenSource();
			_calibData = new CalibData[3];
			_calibData[0] = new CalibData(EGlueIndex.Glue2, ECompletionMethod.MovementBased);
			_calibData[1] = new CalibData(EGlueIndex.Glue3, ECompletionMethod.MovementBased);
			_calibData[2] = new CalibData(EGlueIndex.Glue1, ECompletionMethod.CenteredMidPoint);
			FindControls(_view);
			StartMonitoringRawValues(_threadCancelToken.Token);
		}

		#endregion Constructors
		View _view;
	}

	public class NonSwipeableDashboardViewPager : AndroidX.ViewPager.Widget.ViewPager
	{		
		public bool Locked { get; set; }
		/// <summary>
		/// This JNI-handle constructor is the one the Xamarin runtime uses when it wraps an
		/// existing Java instance.
		/// </summary>
		public NonSwipeableDashboardViewPager(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{

		}
		public NonSwipeableDashboardViewPager(Context context): base(context)
		{

		}

		public NonSwipeableDashboardViewPager(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
		/// <summary>
		/// While Locked, returning false from both methods means the pager neither intercepts nor
		/// handles swipes, and intercepted touches still go to its children.
		/// </summary>
		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			if (Locked)
				return false;
			return base.OnInterceptTouchEvent(ev);
		}
		public override bool OnTouchEvent(MotionEvent e)
		{
			if (Locked)
				return false;
			return base.OnTouchEvent(e);
		}
	}

	class NumericalTextEntry : LinearLayout
	{
		EditText _entry;
		readonly bool _isFirstOnScreen;
		double _min;
		double _max;
		bool _initialSetupComplete;

		/// <summary>
		/// Forwarded from the EditText only after NormalSetup has run, so text changes before that
		/// raise nothing.
		/// </summary>
		public EventHandler TextChanged;

		public string Text
		{
			get { return _entry.Text; }
		}

		/// <summary>
		/// Parses with the default locale's NumberFormat, and any parse failure, including empty
		/// text, yields 0.
		/// </summary>
		public float Value
		{
			get
			{
				float rv = 0;
				try
				{
					rv = Java.Text.NumberFormat.Instance.Parse(_entry.Text).FloatValue();
				}
				catch (Exception)
				{
					rv = 0;
				}
				return rv;
			}
			set
			{
				_entry.Text = Java.Text.NumberFormat.Instance.Format(value);
			}
		}

		public NumericalTextEntry(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(Resource.Layout.NumericalTextEntry, this);
			var attribs = context.ObtainStyledAttributes(attrs, Resource.Styleable.NumericalTextEntry);
			_isFirstOnScreen = attribs.GetBoolean(Resource.Styleable.NumericalTextEntry_isFirstOnScreen, false);

			_entry = FindViewById<EditText>(Resource.Id.editBox);

			// With input type none the field opens no soft keyboard. The first click switches it
			// to numeric input, focuses it, forces the keyboard open and unhooks the handler.
			if (_isFirstOnScreen)
			{
				_entry.InputType = Android.Text.InputTypes.Null;
				_entry.Click += Clicked;
			}
			else
			{
				NormalSetup();
			}
		}

		void Clicked(object sender, EventArgs e)
		{
			//do first-touch stuff.  Then turn on normal setup
			NormalSetup();

			_entry.RequestFocus();
			var mgr = (Android.Views.InputMethods.InputMethodManager)Android.App.Application.Context.GetSystemService(Context.InputMethodService);
			mgr.ShowSoftInput(_entry, Android.Views.InputMethods.ShowFlags.Forced);

			_entry.Click -= Clicked;
		}

		void NormalSetup()
		{
			_entry.InputType = Android.Text.InputTypes.ClassNumber;

			UpdateFilters();
			_entry.TextChanged += (s, e) => { TextChanged?.Invoke(this, e); };

			_initialSetupComplete = true;
		}

		/// <summary>
		/// The allowed keys are the digits, minus and the locale's decimal separator. Equal _min
		/// and _max, including the initial 0 and 0, mean no range check, leaving only the
		/// 9-character limit and the single-separator rule.
		/// </summary>
		void UpdateFilters()
		{
			var sep = Java.Text.DecimalFormatSymbols.GetInstance(Java.Util.Locale.Default).DecimalSeparator;
			var validKeys = "0123456789-" + sep;

			if (_min == _max) //no restriction on range, just length
			{
				_entry.SetFilters(new IInputFilter[]
				{
					new Android.Text.InputFilterLengthFilter(9),
					new SeparatorFilter(sep)
				});
			}
			else
			{
				_entry.SetFilters(new IInputFilter[]
				{
					new RangeInputFilter(_min, _max),
					new Android.Text.InputFilterLengthFilter(9),
					new SeparatorFilter(sep)
				});
			}

			//update keys
			_entry.KeyListener = Android.Text.Method.DigitsKeyListener.GetInstance(validKeys);
		}

		/// <summary>
		/// Before NormalSetup the range is only stored; NormalSetup applies it later through
		/// UpdateFilters.
		/// </summary>
		public void SetRange(double min, double max)
		{
			_min = min;
			_max = max;

			if (_initialSetupComplete)
			{
				UpdateFilters();
			}
		}

		#region Filters
		class SeparatorFilter : Java.Lang.Object, IInputFilter
		{
			private readonly string _separator;

			public SeparatorFilter(char sep)
			{
				_separator = sep.ToString();
			}

			/// <summary>
			/// Returning null keeps the edit and returning an empty string discards it. An
			/// insertion containing a separator is rejected when the field already holds one, such
			/// as typing a second one into 1.5.
			/// </summary>
			public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
			{
				if (source.ToString().Contains(_separator) && dest.ToString().Contains(_separator))
				{
					return new Java.Lang.String("");
				}
				return null;
			}
		}
		class RangeInputFilter : Java.Lang.Object, IInputFilter
		{
			double _minValue;
			double _maxValue;

			public RangeInputFilter(double minVal, double maxVal)
			{
				_minValue = minVal;
				_maxValue = maxVal;
			}

			/// <summary>
			/// Checks the text as it would look after the insertion; anything unparsable, or out of
			/// range with no way to reach it by further typing, is rejected.
			/// </summary>
			public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
			{
				try
				{
					double input;
					string inp = dest.ToString().Insert(dstart, source.ToString());

					// Empty text and a lone minus are let through so the field can be cleared or a
					// negative number started.
					if (inp.Length == 0 || inp == "-")
					{
						return null;
					}

					if (double.TryParse(inp, out input))
					{
						if (IsInRange(_minValue, _maxValue, input) || CanStillReachRange(input))
						{
							return null;
						}
					}
				}
				catch (Exception e)
				{
					SollazaLogger.WriteLine("FilterFormatted Error: " + e.Message);
				}
				return new Java.Lang.String("");
			}

			private bool IsInRange(double a, double b, double c)
			{
				// Accepts the two bounds in either order.
				return b > a ? c >= a && c <= b : c >= b && c <= a;
			}

			/// <summary>
			/// Accepts partial entries that more digits could still bring into range. With 10..50,
			/// typing 5 passes because 5 ≤ 50, while 60 is rejected; with -20..-5, -1 passes
			/// because it is ≥ -20.
			/// </summary>
			private bool CanStillReachRange(double value)
			{
				var lo = Math.Min(_minValue, _maxValue);
				var hi = Math.Max(_minValue, _maxValue);
				return value >= 0 ? value <= hi : value >= lo;
			}
		}
		#endregion Filters
	}
	class PriorityMonitorLine : LinearLayout
	{
		private int _lineNumber;
		private TextView _sensorLabel;
		private TextView _deviceLabel;
		private TextView _percentLabel;
		private TextView _timeDeltaLabel;
		private TextView _timeDeltaLabelAvg;

		public PriorityMonitorLine(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			// The views are filled from an empty PriorityMonitorData before the lineNumber
			// attribute is read.
			InitializeViews(context);

			var attribs = context.ObtainStyledAttributes(attrs, Resource.Styleable.PriorityMonitorLine);
			_lineNumber = attribs.GetInt(Resource.Styleable.PriorityMonitorLine_lineNumber, 0);
			attribs.Recycle();
		}

		private void InitializeViews(Context context)
		{
			LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(Resource.Layout.PriorityMonitorLine, this);

			_sensorLabel = FindViewById<TextView>(Resource.Id.sensorLabel);
			_deviceLabel = FindViewById<TextView>(Resource.Id.deviceLabel);
			_percentLabel = FindViewById<TextView>(Resource.Id.percentLabel);
			_timeDeltaLabel = FindViewById<TextView>(Resource.Id.timeDeltaLabel);
			_timeDeltaLabelAvg = FindViewById<TextView>(Resource.Id.timeDeltaLabelAvg);

			UpdateUI(new PriorityMonitorData());
		}
		public void UpdateUI(PriorityMonitorData data)
		{
			_sensorLabel.Text = data.Sensor ?? "";
			// Device is shown as two-digit uppercase hex, the time deltas are truncated to whole
			// numbers, and a null sensor shows as empty text.
			_deviceLabel.Text = $"{data.Device:X2}";
			_percentLabel.Text = $"{data.Percent}%";
			_timeDeltaLabel.Text = $"{(int)data.TimeDelta.Value}";
			_timeDeltaLabelAvg.Text = $"{(int)data.TimeDelta.AverageValue}";
		}
	}
}
