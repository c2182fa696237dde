/*
 * Shows one of three selectable timers from TimerService in large form, along with total and model
 * times, and lets the user play, pause or reset the selected one. A System.Threading.Timer ticks
 * every 50 ms on a pool thread and posts label, progress bar and play/pause updates to the UI
 * thread, but only while _timersEnabledInUI is set. Selection comes from the A buttons or from
 * each timer's TrimmerPressed event, both ending in HandleTimerButtonClick. Attaching to the
 * window restarts the tick and rewires the trimmer handlers, and detaching stops both.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables.Shapes;
using Java.Lang;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Utils;
using static PritaRen.Core.Globals;
using System.Threading;
using ITimer = PritaRen.Core.Services.ITimer;

namespace PritaRen.UI.Widgets
{
    public class TimersWidget : LinearLayout
    {
        #region Constants

        /// <summary>
        /// Passed as due time to Timer.Change, it stops the tick without disposing the timer.
        /// </summary>
        const int DISABLED = -1;
        /// <summary>
        /// Tick period and first delay, in milliseconds.
        /// </summary>
        const int INTERVAL = 50;
        #endregion

        #region Vars

        SystemSettings _settings;
        /// <summary>
        /// Pool-thread timer that drives TimerTick; it is separate from the ITimer fields, which
        /// are the timers being displayed.
        /// </summary>
        Timer _timer;

        Color _primaryAccentColor;
        readonly Context _context;
        LinearLayout _timerLayout;
        /// <summary>
        /// These buttons only show the type icon and on/off background; the matching A buttons take
        /// the clicks.
        /// </summary>
        Button _timer1Button, _timer2Button, _timer3Button;
        Button _timer1ButtonA, _timer2ButtonA, _timer3ButtonA;
        TextView _timerDisplay;
        ImageView _currentTimerIcon, _timerTargetOutlineView;
        ProgressBar _progressBar;
        ImageButton _pauseButton, _playButton, _resetButton;
        TextView _pauseLabel, _playLabel;
        TextView _totalTimeLabel, _modelTimeLabel;
        TimerService _timerSvc;

        /// <summary>
        /// Timer shown in the large display and acted on by play, pause and reset; it starts as
        /// timer 1.
        /// </summary>
        ITimer _currentTimer;
        bool _timersEnabledInUI = false; // Will be true when we are on screen and not just starting the application, etc.

        // Standard timers for this widget
        ITimer _timer1, _timer2, _timer3, _totalTimer, _modelTimer;
        #endregion

        #region Construction/Destruction/Window
        public TimersWidget(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
            _settings = IoC.Resolve<SystemSettings>();
            _primaryAccentColor = context.GetPrimaryAccentColor();
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.TimersWidget, this);

            FindControls();
            SetupTimers();
            WireEvents();
            _timersEnabledInUI = true;
        }

        protected override void OnFinishInflate()
        {
        }


        /// <summary>
        /// The trimmer handlers are removed before being added, so attaching right after
        /// construction doesn't subscribe them twice.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Starts again what OnDetachedFromWindow stopped; on the first attach it is running
            // already.
            WireTimerTrimmerClickEventHandlers();
            _timer.Change(INTERVAL, INTERVAL);
            _timersEnabledInUI = true;
        }

        /// <summary>
        /// The flag is cleared before the timer stops, so any tick that starts after this posts
        /// nothing.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            _timersEnabledInUI = false;
            _timer.Change(DISABLED, INTERVAL);
            UnwireTimerTrimmerClickEventHandlers();

            base.OnDetachedFromWindow();
        }
        #endregion

        #region Controls
        void FindControls()
        {
            _timerLayout = FindViewById<LinearLayout>(Resource.Id.TimerFrameLayout);

            _timer1Button = FindViewById<Button>(Resource.Id.DashboardHomeTimer1);
            _timer2Button = FindViewById<Button>(Resource.Id.DashboardHomeTimer2);
            _timer3Button = FindViewById<Button>(Resource.Id.DashboardHomeTimer3);

            _timer1ButtonA = FindViewById<Button>(Resource.Id.DashboardHomeTimer1a);
            _timer2ButtonA = FindViewById<Button>(Resource.Id.DashboardHomeTimer2a);
            _timer3ButtonA = FindViewById<Button>(Resource.Id.DashboardHomeTimer3a);

            _progressBar = FindViewById<ProgressBar>(Resource.Id.DashboardHomeProgress);
            _currentTimerIcon = FindViewById<ImageView>(Resource.Id.DashboardHomeSelectedTimer);
            _timerTargetOutlineView = FindViewById<ImageView>(Resource.Id.DashboardHomeTimerTargetOutline);

            _pauseLabel = FindViewById<TextView>(Resource.Id.DashboardHomePauseLabel);
            _pauseButton = FindViewById<ImageButton>(Resource.Id.DashboardHomePauseButton);
            _playLabel = FindViewById<TextView>(Resource.Id.DashboardHomePlayLabel);
            _playButton = FindViewById<ImageButton>(Resource.Id.DashboardHomePlayButton);
            _resetButton = FindViewById<ImageButton>(Resource.Id.DashboardHomeReset);

            _totalTimeLabel = FindViewById<TextView>(Resource.Id.DashboardHomeTotalTime);
            _modelTimeLabel = FindViewById<TextView>(Resource.Id.DashboardHomeModelTime);

            _timerDisplay = FindViewById<TextView>(Resource.Id.DashboardHomeDisplayTime);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The tick starts 50 ms after construction, before the widget is attached, and
        /// _currentTimer must be set first because TimerTick reads it.
        /// </summary>
        void SetupTimers()
        {
            _timerSvc = IoC.Resolve<TimerService>();

            _timer1 = _timerSvc.GetTimer(TimerManager.TIMER1_ID);
            _timer2 = _timerSvc.GetTimer(TimerManager.TIMER2_ID);
            _timer3 = _timerSvc.GetTimer(TimerManager.TIMER3_ID);
            _currentTimer = _timer1;

            _totalTimer = _timerSvc.GetTimer(TimerManager.TOTAL_ID);
            _modelTimer = _timerSvc.GetTimer(TimerManager.MODEL_ID);

            _timer = new Timer(TimerTick, null, INTERVAL, INTERVAL);
        }

        /// <summary>
        /// The left and right buttons share the Right drawables and only the middle one uses
        /// Center; for example, timer 1 active gives TimerButtonRightOn.
        /// </summary>
        int GetBackgroundId(bool isActive, bool isLeftOrRight)
        {
            if (isLeftOrRight)
                return isActive ? Resource.Drawable.TimerButtonRightOn : Resource.Drawable.TimerButtonRightOff;
            else
                return isActive ? Resource.Drawable.TimerButtonCenterOn : Resource.Drawable.TimerButtonCenterOff;
        }

        /// <summary>
        /// Any type other than Ascending or Descending gets the repeat icons.
        /// </summary>
        int GetTimerIconId(TimerType type, bool isActive) =>
            type switch
            {
                TimerType.Ascending => isActive ? Resource.Drawable.TimerSmallUpOn : Resource.Drawable.TimerSmallUpOff,
                TimerType.Descending => isActive ? Resource.Drawable.TimerSmallDownOn : Resource.Drawable.TimerSmallDownOff,
                _ => isActive ? Resource.Drawable.TimerSmallRepeatOn : Resource.Drawable.TimerSmallRepeatOff,
            };

        /// <summary>
        /// Places the icon in the right compound-drawable slot; 0 leaves the other three sides
        /// empty.
        /// </summary>
        static void SetTimerButtonDrawable(Button button, int drawableId, int backgroundId)
        {
            button.SetCompoundDrawablesWithIntrinsicBounds(0, 0, drawableId, 0);
            button.SetBackgroundResource(backgroundId);
        }

        void SetSelectedTimerIcon(ImageView img, TimerType timerType)
        {
            switch (timerType)
            {
                case TimerType.Ascending:
                    img.SetImageResource(Resource.Drawable.TimerLargeUp);
                    break;
                case TimerType.Descending:
                    img.SetImageResource(Resource.Drawable.TimerLargeDown);
                    break;
                default:
                    img.SetImageResource(Resource.Drawable.TimerLargeRepeat);
                    break;
            }
        }
        #endregion

        #region Color/BG handling
        /// <summary>
        /// Accent tint marks a timer that has reached its target, black otherwise.
        /// </summary>
        void ToggleTimerTargetIconColor(bool isEnded) => 
            _timerTargetOutlineView.Drawable.SetTint(isEnded ? (int)_primaryAccentColor : (int)_context.GetColor(Resource.Color.Black));

        void ToggleTimerSelectionButtonColor(Button selectedButton, TimerType type, bool isActive, bool isLeftOrRightButton)
        {
            var icon = GetTimerIconId(type, isActive);
            var background = GetBackgroundId(isActive, isLeftOrRightButton);

            SetTimerButtonDrawable(selectedButton, icon, background);
        }

        /// <summary>
        /// Runs on every tick, so the play/pause state and the target tint follow the timer even
        /// when it is changed elsewhere.
        /// </summary>
        void ToggleTimerTargetAndPlaybackButtons()
        {
            TogglePlaybackButtonVisibility(!_currentTimer.IsRunning);
            ToggleTimerTargetIconColor(_currentTimer.Progress >= 100);
        }

        /// <summary>
        /// Invisible rather than Gone keeps both buttons' space in the layout, so swapping them
        /// does not shift other views.
        /// </summary>
        void TogglePlaybackButtonVisibility(bool showPlayButton)
        {
            _pauseLabel.Visibility = showPlayButton ? ViewStates.Invisible : ViewStates.Visible;
            _pauseButton.Visibility = showPlayButton ? ViewStates.Invisible : ViewStates.Visible;
            _playLabel.Visibility = showPlayButton ? ViewStates.Visible : ViewStates.Invisible;
            _playButton.Visibility = showPlayButton ? ViewStates.Visible : ViewStates.Invisible;
        }
        #endregion

        #region UI/Timer Control Interactions
        /// <summary>
        /// Acts only on the currently selected timer, by its ID.
        /// </summary>
        void UpdateUITimerState(TimerButtonPressType pressType)
        {
            switch (pressType)
            {
                case TimerButtonPressType.Pause:
                    _timerSvc.PauseTimer(_currentTimer.ID, false);
                    break;
                case TimerButtonPressType.Play:
                    _timerSvc.StartTimer(_currentTimer.ID, false);
                    break;
                case TimerButtonPressType.Reset:
                    _timerSvc.ResetTimer(_currentTimer.ID);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region EventHandling
        /// <summary>
        /// Selecting timer 1 here sets the button icons and the large icon before the first tick.
        /// </summary>
        void WireEvents()
        {
            _timer1ButtonA.Click += (s, e) => { HandleTimerButtonClick(_timer1); };
            _timer2ButtonA.Click += (s, e) => { HandleTimerButtonClick(_timer2); };
            _timer3ButtonA.Click += (s, e) => { HandleTimerButtonClick(_timer3); };

            _pauseButton.Click += (s,e) => { HandlePlaybackButtonClick(TimerButtonPressType.Pause); };
            _playButton.Click += (s, e) => { HandlePlaybackButtonClick(TimerButtonPressType.Play); };
            _resetButton.Click += (s, e) => { HandlePlaybackButtonClick(TimerButtonPressType.Reset); };
            
            HandleTimerButtonClick(_timer1);
            WireTimerTrimmerClickEventHandlers();
        }

        /// <summary>
        /// Removing before adding keeps each handler subscribed once however often this runs, since
        /// the constructor and every attach both call it.
        /// </summary>
        void WireTimerTrimmerClickEventHandlers()
        {
            _timer1.TrimmerPressed -= HandleTimer1TrimmerClick;
            _timer1.TrimmerPressed += HandleTimer1TrimmerClick;

            _timer2.TrimmerPressed -= HandleTimer2TrimmerClick;
            _timer2.TrimmerPressed += HandleTimer2TrimmerClick;

            _timer3.TrimmerPressed -= HandleTimer3TrimmerClick;
            _timer3.TrimmerPressed += HandleTimer3TrimmerClick;
        }

        void UnwireTimerTrimmerClickEventHandlers()
        {
            _timer1.TrimmerPressed -= HandleTimer1TrimmerClick;
            _timer2.TrimmerPressed -= HandleTimer2TrimmerClick;
            _timer3.TrimmerPressed -= HandleTimer3TrimmerClick;
        }

        /// <summary>
        /// Selection is posted to the UI thread so it runs there whichever thread raises
        /// TrimmerPressed; the bool argument is ignored.
        /// </summary>
        void HandleTimer3TrimmerClick(object sender, bool e) =>
            Application.SynchronizationContext.Post(_ => HandleTimerButtonClick(_timer3), null);

        void HandleTimer2TrimmerClick(object sender, bool e) =>
            Application.SynchronizationContext.Post(_ => HandleTimerButtonClick(_timer2), null);

        void HandleTimer1TrimmerClick(object sender, bool e) =>
            Application.SynchronizationContext.Post(_ => HandleTimerButtonClick(_timer1), null);

        /// <summary>
        /// Pause shows the play button, while Play and Reset both show pause; the next tick
        /// corrects this within 50 ms from the timer's IsRunning.
        /// </summary>
        void HandlePlaybackButtonClick(TimerButtonPressType pressType)
        {
            UpdateUITimerState(pressType);
            TogglePlaybackButtonVisibility(pressType == TimerButtonPressType.Pause);
        }

        /// <summary>
        /// Button icons come from the current model's timer settings while the large icon uses the
        /// selected timer's own Type; only the active flag differs per button.
        /// </summary>
        void HandleTimerButtonClick(ITimer timer)
        {
            _currentTimer = timer;
            ToggleTimerSelectionButtonColor(_timer1Button, _settings.CurrentModel.Timer1Settings.Type, _currentTimer.ID == TimerManager.TIMER1_ID, true);
            ToggleTimerSelectionButtonColor(_timer2Button, _settings.CurrentModel.Timer2Settings.Type, _currentTimer.ID == TimerManager.TIMER2_ID, false);
            ToggleTimerSelectionButtonColor(_timer3Button, _settings.CurrentModel.Timer3Settings.Type, _currentTimer.ID == TimerManager.TIMER3_ID, true);

            SetSelectedTimerIcon(_currentTimerIcon, _currentTimer.Type);
        }

        #region Ticks
        /// <summary>
        /// Runs on a thread-pool thread; the flag and null check happen here, and all view work is
        /// posted to the UI thread because Android views may only be changed there.
        /// </summary>
        void TimerTick(object state)
        {
            if (!_timersEnabledInUI || _currentTimer == null)
                return;

            Application.SynchronizationContext.Post(_ =>
            {
                _timerDisplay.Text = TimeUtils.DisplayText(_currentTimer.Value);
                _totalTimeLabel.Text = TimeUtils.DisplayText(_totalTimer.Value);
                _modelTimeLabel.Text = TimeUtils.DisplayText(_modelTimer.Value);

                _progressBar.Progress = _currentTimer.Progress;
                ToggleTimerTargetAndPlaybackButtons();
            }, null);
        }
        #endregion
        #endregion

        /// <summary>
        /// Maps the three playback buttons to service calls in UpdateUITimerState.
        /// </summary>
        enum TimerButtonPressType
        {
            Pause = 0,
            Play = 1,
            Reset = 2,
        }
    }
}
