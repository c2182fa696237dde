/*
 * Spins a loading indicator image by 60 degrees on each 200 ms timer tick and reports the running
 * tick count to an optional callback. Start looks up the image, resets the count and creates the
 * timer. Pause halts ticks but keeps the timer, and Stop also disposes it.
 */
using System.Threading;

using PritaRen.UI;
using Android.Views;
using Android.Widget;
using Android.App;
using System;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Common
{
    class WaitUiHelper
    {
        private const int INIT_TIMER_INTERVAL = 200;

        ImageView _loadingView;
        private Timer _timer;
        private int _countRotations;
        private View _parentView;
        private Activity _activity;
        private Action<int> _timerTickHandler;

        internal WaitUiHelper(Activity activity, View view, Action<int> timerTickHandler)
        {
            _activity = activity;
            _parentView = view;
            _timerTickHandler = timerTickHandler;
        }

        internal void Start()
        {
            // With no parent view, the indicator is looked up in the activity's whole layout.
            if (_parentView == null)
            {
                _loadingView = _activity.FindViewById<ImageView>(Resource.Id.LoadingIndicatorImageView);
            }
            else
            {
                _loadingView = _parentView.FindViewById<ImageView>(Resource.Id.LoadingIndicatorImageView);
            }

            _countRotations = 0;
            _timer = new Timer(InitializationTimerTick, null, INIT_TIMER_INTERVAL, INIT_TIMER_INTERVAL);
        }

        /// <summary>
        /// Runs on a thread-pool thread: the rotation is posted to the UI thread, while the
        /// callback is invoked on the timer thread.
        /// </summary>
        private void InitializationTimerTick(object o)
        {
            // Six ticks make a full turn, about 1.2 s per revolution.
            _activity.RunOnUiThread(delegate { _loadingView.Rotation += 60; });
            _countRotations++;
            _timerTickHandler?.Invoke(_countRotations);
        }

        internal void Pause()
        {
            // Passing -1 for both times means Timeout.Infinite, so no further ticks fire; Start
            // builds a new timer rather than resuming this one.
            _timer?.Change(-1, -1);
        }

        internal void Stop()
        {
            Pause();
            _timer?.Dispose();
            _timer = null;
        }

        internal void Hide()
        {
            if (_loadingView != null && _loadingView.Visibility != ViewStates.Gone)
            {
                _loadingView.Visibility = ViewStates.Gone;
            }
        }

        internal void Show()
        {
            if (_loadingView != null && _loadingView.Visibility != ViewStates.Visible)
            {
                _loadingView.Visibility = ViewStates.Visible;
            }
        }
    }
}
