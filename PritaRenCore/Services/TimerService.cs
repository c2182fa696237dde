using System;
using System.Collections.Generic;
using System.Threading;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// A timer as the screens see it.
    /// </summary>
    public interface ITimer
    {
        int ID { get; }

        TimerType Type { get; }

        TimeSpan Duration { get; }

        /// <summary>
        /// The time shown: elapsed when counting up, remaining when counting down (negative once
        /// over), remaining in the current round when repeating.
        /// </summary>
        TimeSpan Value { get; }

        /// <summary>
        /// Percent of the duration (or of the round) gone, 0 to 100; 0 without a duration.
        /// </summary>
        int Progress { get; }

        bool IsRunning { get; }

        /// <summary>
        /// Raised when the timer's control started (true) or paused (false) it.
        /// </summary>
        event EventHandler<bool> TrimmerPressed;

        /// <summary>
        /// Raised when the duration is reached, and for a repeating timer at the end of each round.
        /// </summary>
        event EventHandler Completed;
    }

    /// <summary>
    /// Keeps the timers by id. A timer asked for before it is configured counts up, without a
    /// duration.
    /// </summary>
    public class TimerService
    {
        /// <summary>
        /// Timers are created on first use and never removed, so an id keeps its instance for the
        /// life of the service.
        /// </summary>
        private readonly Dictionary<int, RunTimer> _timers = new Dictionary<int, RunTimer>();

        public ITimer GetTimer(int id)
        {
            return Get(id);
        }

        /// <summary>
        /// Sets how the timer counts and resets it.
        /// </summary>
        public void ConfigureTimer(int id, TimerType type, TimeSpan duration)
        {
            Get(id).Configure(type, duration);
        }

        /// <summary>
        /// fromTrimmer: the timer's control started it, which its TrimmerPressed tells.
        /// </summary>
        public void StartTimer(int id, bool fromTrimmer)
        {
            var timer = Get(id);
            // Start does nothing on a running timer. TrimmerPressed is still raised, so a press
            // always reaches the screens.
            timer.Start();
            if (fromTrimmer)
            {
                timer.RaiseTrimmerPressed(true);
            }
        }

        public void PauseTimer(int id, bool fromTrimmer)
        {
            var timer = Get(id);
            timer.Pause();
            if (fromTrimmer)
            {
                timer.RaiseTrimmerPressed(false);
            }
        }

        public void ResetTimer(int id)
        {
            Get(id).Reset();
        }

        /// <summary>Resets the timer to have run for that long already.</summary>
        public void SetElapsed(int id, TimeSpan elapsed)
        {
            var timer = Get(id);
            // Reset keeps the running state. For a running timer, elapsed then counts from the
            // given value, e.g. 30 s plus the time since this call.
            timer.Reset();
            timer.AddElapsed(elapsed);
        }

        private RunTimer Get(int id)
        {
            // Two callers asking for the same new id get the same instance.
            lock (_timers)
            {
                if (!_timers.TryGetValue(id, out var timer))
                {
                    timer = new RunTimer(id);
                    _timers[id] = timer;
                }
                return timer;
            }
        }

        private class RunTimer : ITimer
        {
            private readonly object _lock = new object();
            private readonly Timer _alarm;
            private TimeSpan _elapsedBefore;
            private DateTime? _startedAt;
            private bool _completed;

            public RunTimer(int id)
            {
                ID = id;
                // A timer made with only a callback never fires until Change arms it.
                _alarm = new Timer(_ => HandleAlarm());
            }

            public int ID { get; }

            public TimerType Type { get; private set; } = TimerType.Ascending;

            public TimeSpan Duration { get; private set; }

            public bool IsRunning
            {
                get
                {
                    lock (_lock)
                    {
                        return _startedAt != null;
                    }
                }
            }

            public event EventHandler<bool> TrimmerPressed;

            public event EventHandler Completed;

            private TimeSpan Elapsed
            {
                get
                {
                    lock (_lock)
                    {
                        // Time saved by earlier pauses plus the current run, if any.
                        return _elapsedBefore + (_startedAt == null ? TimeSpan.Zero : DateTime.UtcNow - _startedAt.Value);
                    }
                }
            }

            public TimeSpan Value
            {
                get
                {
                    var elapsed = Elapsed;
                    switch (Type)
                    {
                        case TimerType.Descending:
                            // Goes negative once the duration has passed, e.g. 60 s duration and
                            // 75 s elapsed gives -15 s.
                            return Duration - elapsed;
                        case TimerType.Repeating:
                            // Remaining in the current round, e.g. 60 s duration and 150 s elapsed
                            // gives 150 mod 60 = 30, so 30 s. Without a duration there is no
                            // modulo, since that would divide by zero.
                            return Duration > TimeSpan.Zero ? Duration - TimeSpan.FromTicks(elapsed.Ticks % Duration.Ticks) : TimeSpan.Zero;
                        default:
                            return elapsed;
                    }
                }
            }

            public int Progress
            {
                get
                {
                    // Also keeps the division below from dividing by zero.
                    if (Duration <= TimeSpan.Zero)
                    {
                        return 0;
                    }
                    var elapsed = Elapsed;
                    if (Type == TimerType.Repeating)
                    {
                        elapsed = TimeSpan.FromTicks(elapsed.Ticks % Duration.Ticks);
                    }
                    // For example, 45 s of 90 s gives 50. A timer that is over stays at 100.
                    return (int)Math.Min(100, elapsed.Ticks * 100 / Duration.Ticks);
                }
            }

            public void Configure(TimerType type, TimeSpan duration)
            {
                lock (_lock)
                {
                    Type = type;
                    Duration = duration;
                }
                // Outside the lock, but Reset takes it again and arms the alarm with the new
                // duration.
                Reset();
            }

            public void Start()
            {
                lock (_lock)
                {
                    // Restarting a running timer would drop the current run, so a second Start is
                    // ignored.
                    if (_startedAt == null)
                    {
                        _startedAt = DateTime.UtcNow;
                        ArmAlarm();
                    }
                }
            }

            public void Pause()
            {
                lock (_lock)
                {
                    if (_startedAt != null)
                    {
                        // The current run is saved before the start time is cleared. Otherwise it
                        // would be lost from Elapsed.
                        _elapsedBefore += DateTime.UtcNow - _startedAt.Value;
                        _startedAt = null;
                        // A paused timer must not complete, so its alarm is stopped.
                        _alarm.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                }
            }

            public void Reset()
            {
                lock (_lock)
                {
                    _elapsedBefore = TimeSpan.Zero;
                    _completed = false;
                    // A running timer starts again from zero, and a paused one stays paused.
                    _startedAt = _startedAt == null ? (DateTime?)null : DateTime.UtcNow;
                    // _completed is cleared first, so the alarm is armed again and Completed can
                    // fire once more.
                    ArmAlarm();
                }
            }

            public void AddElapsed(TimeSpan elapsed)
            {
                lock (_lock)
                {
                    _elapsedBefore += elapsed;
                    ArmAlarm();
                }
            }

            public void RaiseTrimmerPressed(bool started)
            {
                // Raised on the caller's thread, outside the lock.
                TrimmerPressed?.Invoke(this, started);
            }

            /// <summary>
            /// Sets the alarm for the next end of the duration or round (lock held).
            /// </summary>
            private void ArmAlarm()
            {
                var elapsed = _elapsedBefore + (_startedAt == null ? TimeSpan.Zero : DateTime.UtcNow - _startedAt.Value);
                // No alarm when paused, without a duration, or when a timer that does not repeat
                // has completed. So such a timer raises Completed once per reset.
                if (_startedAt == null || Duration <= TimeSpan.Zero || (_completed && Type != TimerType.Repeating))
                {
                    _alarm.Change(Timeout.Infinite, Timeout.Infinite);
                    return;
                }
                var due = Type == TimerType.Repeating
                    ? Duration - TimeSpan.FromTicks(elapsed.Ticks % Duration.Ticks)
                    : Duration - elapsed;
                // Fires once. HandleAlarm arms it again. For example, repeating 60 s with 150 s
                // elapsed is due in 30 s. A timer already past its duration is due at once.
                _alarm.Change(due < TimeSpan.Zero ? TimeSpan.Zero : due, Timeout.InfiniteTimeSpan);
            }

            private void HandleAlarm()
            {
                lock (_lock)
                {
                    // A pause can land just before the callback runs. A paused timer does not
                    // complete.
                    if (_startedAt == null)
                    {
                        return;
                    }
                    _completed = true;
                    // With _completed set, a timer that does not repeat is disarmed here. A
                    // repeating one gets its next round.
                    ArmAlarm();
                }
                // Raised outside the lock, on a pool thread of the Timer.
                Completed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
