/*
 * Calibrates three radio inputs by watching their raw readings while the user moves each control
 * across its range. A long-running background task polls the control-panel service about every 10
 * ms and passes each channel through a five-slot buffer. Once the buffers are full, it widens
 * per-row minimum and maximum values, tracks movement direction and captures a center. Progress is
 * shown by groups of check images per row (minimum, maximum, center), and those images drive the
 * OnOkToSave and OnOkToSaveEx events. ClearCalibration restarts sampling from scratch;
 * StopCalibration and StopCalibrationEx end the task and, if asked, send the collected values to
 * the service.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using PritaRen.Core;
using PritaRen.Core.Services;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using ESG3ApiError = PritaRen.Core.CPServiceError;

namespace PritaRen.UI.Views
{
  public class CalibrationView : LinearLayout
  {
    #region Constants
    /// <summary>
    /// Margin in raw units that a reading must pass before it counts as a new limit or as leaving
    /// one; it also bounds the center window.
    /// </summary>
    private const int MOVE_NOISE_BUFFER = 100;
    #endregion

    #region Fields
    private LayoutInflater _inflater;
    private View _view;
    /// <summary>
    /// Ordered in groups of three per row: index row*3 marks the minimum, row*3+1 the maximum and
    /// row*3+2 the center, so for row 1 that is images 3, 4 and 5.
    /// </summary>
    private List<ImageView> _checkImages = new List<ImageView>();
    
    private CancellationTokenSource _threadCancelToken;
    /// <summary>
    /// Row whose center must sit near the midpoint of its range instead of anywhere between the
    /// limits.
    /// </summary>
    private int _knobIndex;
    /// <summary>
    /// Per-channel buffers of FILTER_COUNT samples, replaced on every reset.
    /// </summary>
    private short[] _raw1 = new short[FILTER_COUNT];
    private short[] _raw2 = new short[FILTER_COUNT];
    private short[] _raw3 = new short[FILTER_COUNT];
    /// <summary>
    /// Per-row calibration state; it stays null until the first processed sample seeds it in
    /// InitializeMaxMinValues.
    /// </summary>
    private short[] _mins;
    private short[] _maxes;
    private short[] _centers;
    /// <summary>
    /// Previous reading per row, used to tell which way the control is moving.
    /// </summary>
    private short[] _lastVal;
    /// <summary>
    /// Per-row ready flags, rebuilt in CheckEnableSaveButton and sent by StopCalibrationEx.
    /// </summary>
    private bool[] _okToSave;
    /// <summary>
    /// Records whether a row was last heading to its minimum or maximum, or is back toward center.
    /// </summary>
    private Direction[] _dirs;
    private Task _rawValuesTask;
    private Context _context;
    #endregion
    #region Constructor
    /// <summary>
    /// Inflates the layout into this view, collects the check images and starts sampling at once,
    /// so the radio is polled from construction until a stop call cancels the token.
    /// </summary>
    public CalibrationView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
      _context = context;
      _inflater = LayoutInflater.FromContext(context);
      _view = _inflater.Inflate(Resource.Layout.CalibrationView, this, true);
      _threadCancelToken = new CancellationTokenSource();
      FindCheckImages(_view);
      StartMonitoringRawValues(_threadCancelToken.Token);
    }

    /// <summary>
    /// Gathers only ImageView children of the center frame, in layout order, so that order decides
    /// which image belongs to which row and limit; while nine or fewer have been found, each one is
    /// hidden.
    /// </summary>
    private void FindCheckImages(View view)
    {
      FrameLayout centerFrame = view.FindViewById<FrameLayout>(Resource.Id.CalibrateCenterFrame);
      for(int x = 0; x < centerFrame.ChildCount; x++)
      {
        ImageView checkImage = centerFrame.GetChildAt(x) as ImageView;
        if(checkImage != null)
        {
          _checkImages.Add(checkImage);
          if(_checkImages.Count <= 9)
            checkImage.Visibility = ViewStates.Invisible;
        }
      }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Event payload carrying one ready flag per row, index 0 to 2.
    /// </summary>
    public class ExSaveArgs
    {
      public bool[] OkToSave;
    }
    /// <summary>
    /// Raised on the UI thread with a copy of the per-row flags whenever at least one row is ready.
    /// </summary>
    public event EventHandler<ExSaveArgs> OnOkToSaveEx;


    /// <summary>
    /// Raised on the UI thread with true once every check image is visible; this class never raises
    /// it with false.
    /// </summary>
    public event EventHandler<bool> OnOkToSave;
    /// <summary>
    /// Raised on the sampling thread, not the UI thread, with the filtered values of the three
    /// channels, so handlers must post any view changes.
    /// </summary>
    public event EventHandler<Tuple<short, short, short>> OnRawValuesReceived;
    #endregion

    #region Private methods
    /// <summary>
    /// Runs on a LongRunning task so the blocking poll loop gets its own thread instead of tying up
    /// a pool thread.
    /// </summary>
    private void StartMonitoringRawValues(CancellationToken cancelToken)
    {
      ICPService cpService = Globals.IoC.Resolve<ICPService>();
      _rawValuesTask = Task.Factory.StartNew(() =>
      {
        var calOrder = cpService.GetRawCalibrationOrder();
        // The knob's position in the service's calibration order becomes the knob row; if the
        // order has no knob, the last row is used.
        _knobIndex = Array.FindIndex(calOrder, x => x == EGlueIndex.Knob);
        if(_knobIndex == -1)
          _knobIndex = calOrder.Length -1;
        while(!cancelToken.IsCancellationRequested)
        {
          try
          {
            short[] radioMeasures = cpService.GetRadioRawCalibrationInputs();
            // Counted before filtering; the reading is then passed through each channel's buffer
            // via MedianFilter.
            _sampleCount++;

            var radioMeasuresMedian = new short[] { _raw1.MedianFilter(radioMeasures[0]), _raw2.MedianFilter(radioMeasures[1]), _raw3.MedianFilter(radioMeasures[2]) };
            // Samples 1 to 5 only feed the buffers; processing starts with the sixth, after each
            // buffer has received five readings.
            if (_sampleCount > FILTER_COUNT)
              HandleMonitorRawValuesSet(radioMeasuresMedian);

            // Paces polling to about 100 reads per second.
            Thread.Sleep(10);
          }
          catch(SG3CPApiException ex)
          {
            // A not-yet-calibrated radio makes the loop retry without the sleep; any other service
            // error ends the task, and the later Wait in a stop or clear call rethrows it wrapped
            // in an AggregateException.
            if(ex.Error != ESG3ApiError.RadioNotCalibrated)
              throw;
          }
        }
      }, TaskCreationOptions.LongRunning);
    }


    public void ClearCalibration()
    {
      // The running sampling task is stopped first so it cannot touch the arrays being reset.
      if(_threadCancelToken != null)
        _threadCancelToken.Cancel();
      // Waiting for the task ensures no sample is mid-update when the state below is replaced.
      if(_rawValuesTask != null)
        _rawValuesTask.Wait();
      _rawValuesTask = null;
      // Zeroing the count makes the new buffers refill for five samples before processing resumes.
      _sampleCount = 0;
      // Clear min, max and center collections
      _mins = _maxes = _centers = _lastVal = null;
      // Null state makes the next processed sample reseed limits, centers and directions from
      // scratch.
      _dirs = null;
      // These buffers are FILTER_COUNT long, matching the initial filter window.
      _raw1 = new short[FILTER_COUNT];
      _raw2 = new short[FILTER_COUNT];
      _raw3 = new short[FILTER_COUNT];
      // Visibility changes are posted to the UI thread; the sampling thread sees them only after
      // that thread runs them.
      _checkImages.ForEach(v => Post(() => v.Visibility = ViewStates.Invisible));
      CheckEnableSaveButton();

      // Start thread to monitor calibration
      _threadCancelToken = new CancellationTokenSource();
      StartMonitoringRawValues(_threadCancelToken.Token);
    }

    /// <summary>
    /// Ends sampling and, if okToSave is true, logs the minimum, maximum and center arrays and
    /// sends them to the service. Those arrays are null until a sample after the warm-up has been
    /// processed, so saving needs the task to have run at least that long.
    /// </summary>
    public void StopCalibration(bool okToSave)
    {
      if(_threadCancelToken != null)
        _threadCancelToken.Cancel();
      // Nulling the token makes a repeated stop skip the cancel; ClearCalibration creates a fresh
      // one.
      _threadCancelToken = null;
      // Waiting keeps the arrays from changing while they are logged and saved.
      if(_rawValuesTask != null)
        _rawValuesTask.Wait();
      _rawValuesTask = null;

      if(okToSave)
      {
        SollazaLogger.WriteLine($"Saving Throttle Calibration {_maxes[0]}     {_mins[0]}     {_centers[0]}");
        SollazaLogger.WriteLine($"Saving Steering Calibration {_maxes[1]}     {_mins[1]}     {_centers[1]}");
        SollazaLogger.WriteLine($"Saving Knob Calibration     {_maxes[2]}     {_mins[2]}     {_centers[2]}");
        Globals.IoC.Resolve<ICPService>().SetRadioCalibrationValues(_mins, _maxes, _centers);
      }
    }
    /// <summary>
    /// Same steps as StopCalibration, but it also passes the per-row ready flags to the service's
    /// extended call.
    /// </summary>
    public void StopCalibrationEx(bool okToSave)
    {
      if (_threadCancelToken != null)
        _threadCancelToken.Cancel();
      _threadCancelToken = null;
      if (_rawValuesTask != null)
        _rawValuesTask.Wait();
      _rawValuesTask = null;

      if (okToSave)
      {
        SollazaLogger.WriteLine($"Saving Throttle Calibration {_maxes[0]}     {_mins[0]}     {_centers[0]}");
        SollazaLogger.WriteLine($"Saving Steering Calibration {_maxes[1]}     {_mins[1]}     {_centers[1]}");
        SollazaLogger.WriteLine($"Saving Knob Calibration     {_maxes[2]}     {_mins[2]}     {_centers[2]}");
        Globals.IoC.Resolve<ICPService>().SetRadioCalibrationValuesEx(_mins, _maxes, _centers, _okToSave);
      }
    }
    /// <summary>
    /// Samples read since the last reset, including the ones that only filled the buffers.
    /// </summary>
    int _sampleCount = 0;
    /// <summary>
    /// Length of each buffer and number of warm-up samples.
    /// </summary>
    const int FILTER_COUNT = 5;
    private enum Direction { Min = 0, Max = 1, Center = 2 }
    /// <summary>
    /// Handles one filtered sample in order: seed state if needed, update all three rows,
    /// re-evaluate save readiness, then report the values.
    /// </summary>
    private void HandleMonitorRawValuesSet(short[] rawValues)
    {
      InitializeMaxMinValues(rawValues);
      // Update max min for row 1 - Throttle
      SetMaxMinForRow(rawValues, 0);
      SetMaxMinForRow(rawValues, 1);
      SetMaxMinForRow(rawValues, 2);
      
      CheckEnableSaveButton();
      // Update UI
      OnRawValuesReceived?.Invoke(this, new Tuple<short, short, short>(rawValues[0], rawValues[1], rawValues[2]));
    }

    /// <summary>
    /// Seeds every per-row array from the first processed sample, so minimum, maximum, center and
    /// last value all start equal and the range is zero. The body runs only while one of the core
    /// arrays is null, that is, after construction or a reset.
    /// </summary>
    private void InitializeMaxMinValues(short[] rawValues)
    {
      if(_mins == null || _maxes == null || _centers == null || _dirs == null)
      {
        // Initialize values
        _mins = new short[]
        {
          rawValues[0],
          rawValues[1],
          rawValues[2]
        };
        _maxes = new short[]
        {
          rawValues[0],
          rawValues[1],
          rawValues[2]
        };
        _centers = new short[]
        {
          rawValues[0],
          rawValues[1],
          rawValues[2]
        };
        _lastVal = new short[]
        {
          rawValues[0],
          rawValues[1],
          rawValues[2]
        };
        _okToSave = new bool[] { false, false, false };
        _dirs = new Direction[] { Direction.Center, Direction.Center, Direction.Center };
      }
    }

    /// <summary>
    /// Updates one row from a filtered reading. With minimum 1000 and maximum 3000, nearMin is
    /// 1200, nearMax 2800 and the midpoint 2000. A reading of 1150 moving down becomes the new
    /// minimum and sets direction Min; a later reading above 1100 returns the direction to Center
    /// and, being under 2000, shows the minimum check.
    /// </summary>
    private void SetMaxMinForRow(short[] rawValues, int row)
    {
      var rawVal = rawValues[row];
      var direction = rawVal - _lastVal[row];
      // Changes under 10 units count as no movement, so jitter cannot satisfy the direction tests
      // below.
      if(Math.Abs(direction) < 10)
        direction = 0;

      // Calculated values for near min and near max logic
      var nearMax = (short)(((_maxes[row] - _mins[row]) * 0.9) + _mins[row]);
      var nearMin = (short)(((_maxes[row] - _mins[row]) * 0.1) + _mins[row]);
      var nextCalc = (_maxes[row] - _mins[row]) / 2 + _mins[row];

      // While the range is still narrow, as right after seeding when minimum equals maximum, both
      // thresholds are placed 500 units above the current limits.
      if(nearMax - nearMin < MOVE_NOISE_BUFFER)
      {
        nearMax = (short)(_maxes[row] + 500);
        nearMin = (short)(_mins[row] + 500);
      }

      // Since && binds tighter than ||, this reads as: below the minimum by more than the buffer,
      // or inside the low band while moving down.
      if(rawVal < _mins[row] - MOVE_NOISE_BUFFER || rawVal < nearMin && direction < 0)
      {
        // Target lower
        _mins[row] = rawVal;
        _dirs[row] = Direction.Min;
      }
      else if(rawVal > _mins[row] + MOVE_NOISE_BUFFER && _dirs[row] == Direction.Min)
      {
        _dirs[row] = Direction.Center;
        if(rawVal < nextCalc)
          Post(() => _checkImages[row * 3].Visibility = ViewStates.Visible);
      }
      // Mirrors the low side; Math.Max keeps a reading in the high band from lowering an already
      // larger maximum.
      if(rawVal > _maxes[row] + MOVE_NOISE_BUFFER || rawVal > nearMax && direction > 0)
      {
        // Targe higher
        _maxes[row] = Math.Max(_maxes[row], rawVal);
        _dirs[row] = Direction.Max;
      }
      else if(rawVal < _maxes[row] - MOVE_NOISE_BUFFER && _dirs[row] == Direction.Max)
      {
        _dirs[row] = Direction.Center;
        if(rawVal > nextCalc)
          Post(() => _checkImages[row * 3 + 1].Visibility = ViewStates.Visible);
      }
      // Check center + limits
      if(_checkImages[row * 3].Visibility == ViewStates.Visible &&
         _checkImages[(row * 3) + 1].Visibility == ViewStates.Visible)
      {
        // Update center if within range based on type of row
        if((row != _knobIndex && _mins[row] + MOVE_NOISE_BUFFER < rawVal && rawVal < _maxes[row] - MOVE_NOISE_BUFFER) ||
          (row == _knobIndex && Math.Abs(rawVal - nextCalc) < MOVE_NOISE_BUFFER))
        {
          // Update and check calibration complete
          _centers[row] = rawVal;
          // Centers are taken only after both limit checks show: for ordinary rows, any reading
          // more than the buffer inside both limits; for the knob row, a reading within 100 of the
          // midpoint (1901 to 2099 for a 1000 to 3000 range). The center keeps following such
          // readings, but its check is posted once.
          if(_checkImages[(row * 3) + 2].Visibility != ViewStates.Visible)
            Post(() => _checkImages[(row * 3) + 2].Visibility = ViewStates.Visible);
        }
      }
      // Updated on every sample, so direction is always measured against the previous reading.
      _lastVal[row] = rawVal; // keep track of last value
    }

    /// <summary>
    /// Reads check visibility as last applied on the UI thread, so an image just posted may count
    /// only on a later sample.
    /// </summary>
    private void CheckEnableSaveButton()
    {
      // Evaluate if save button should be enabled
      if(_checkImages.All(i => i.Visibility == ViewStates.Visible))
        Post(() => OnOkToSave?.Invoke(this, true));

      // Each row's flag comes from its own group of check images.
      for(int x = 0; x < 3; x++)
      {
        var chk1 = _checkImages[x * 3];
        var chk2 = _checkImages[x * 3 + 1];
        var chk3 = _checkImages[x * 3 + 2];
        
        _okToSave[x] = chk1.Visibility == ViewStates.Visible && chk1.Visibility == ViewStates.Visible && chk3.Visibility == ViewStates.Visible;
      }

      if (_okToSave[0] || _okToSave[1] || _okToSave[2])
      {
        // The clone hands subscribers a snapshot, since the sampling thread keeps rewriting
        // _okToSave.
        Post(() => OnOkToSaveEx?.Invoke(this, new ExSaveArgs { OkToSave = (bool[])_okToSave.Clone() }));
      }

    }
    #endregion


  }
}
