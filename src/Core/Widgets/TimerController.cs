/*
 * Keeps named countdown timers in one dictionary, locking on that dictionary in every public call
 * and in Update so each sees a consistent timer. StartTimer loads the time left and sets Running.
 * Update subtracts the frame's game time from each running timer and, at zero or below, stops it
 * and latches Elapsed, which CheckTimerState then consumes once. Calls naming a timer that was
 * never added are ignored or answered as if it were idle, except StartTimer with a time, which
 * creates it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LionOfNemea.Core.Interfaces;

namespace LionOfNemea.Core.Widgets
{
    /// <summary>
    /// Named count-down timers, advanced by the WidgetManager each frame.
    /// A timer runs from StartTimer until its time is up or StopTimer; when it runs out its
    /// state flag is set, and CheckTimerState reads and clears that flag.
    /// </summary>
    public class TimerController : ITimerController
    {
        /// <summary>
        /// Duration is the default time for StartTimer(name); Left counts down only while Running;
        /// Elapsed stays set from expiry until it is read, reset or the timer restarts.
        /// </summary>
        private class Timer
        {
            public TimeSpan Duration;
            public TimeSpan Left;
            public bool Running;
            public bool Elapsed;
        }

        private readonly Dictionary<string, Timer> timers = new Dictionary<string, Timer>();

        #region ITimerController Members

        public void AddTimer(string name, TimeSpan duration)
        {
            // Adding an existing name replaces its record, so the timer comes back stopped with no
            // Elapsed flag, even if it was running.
            lock (timers)
                timers[name] = new Timer { Duration = duration };
        }

        public void RemoveTimer(string name)
        {
            lock (timers)
                timers.Remove(name);
        }

        public void StartTimer(string name)
        {
            lock (timers)
            {
                Timer timer = Find(name);
                if (timer != null)
                    Start(timer, timer.Duration);
            }
        }

        public void StartTimer(string name, TimeSpan time)
        {
            lock (timers)
            {
                Timer timer = Find(name);
                // An unknown name gets a timer whose Duration is this time, so later
                // StartTimer(name) calls reuse it; a known timer keeps its Duration and only this
                // run uses the given time.
                if (timer == null)
                    timers[name] = timer = new Timer { Duration = time };
                Start(timer, time);
            }
        }

        public void StopTimer(string name)
        {
            lock (timers)
            {
                Timer timer = Find(name);
                if (timer != null)
                    timer.Running = false;
            }
        }

        /// <summary>
        /// True once when the timer has run out since the last call.
        /// </summary>
        public bool CheckTimerState(string name)
        {
            lock (timers)
            {
                Timer timer = Find(name);
                if (timer == null || !timer.Elapsed)
                    return false;
                timer.Elapsed = false;
                return true;
            }
        }

        /// <summary>
        /// True while the timer is not running: never started, stopped or run out.
        /// </summary>
        public bool CheckTimer(string name)
        {
            lock (timers)
            {
                Timer timer = Find(name);
                return timer == null || !timer.Running;
            }
        }

        public void ResetTimerState(string name)
        {
            lock (timers)
            {
                Timer timer = Find(name);
                if (timer != null)
                    timer.Elapsed = false;
            }
        }

        public void SetTimerState(string name)
        {
            lock (timers)
            {
                Timer timer = Find(name);
                if (timer != null)
                    timer.Elapsed = true;
            }
        }

        public TimeSpan TimerTimeLeft(string name)
        {
            lock (timers)
            {
                Timer timer = Find(name);
                // A stopped timer reports zero even though Left may still hold the time it had
                // when StopTimer was called.
                return timer != null && timer.Running ? timer.Left : TimeSpan.Zero;
            }
        }

        #endregion

        public void Update(GameTime gameTime)
        {
            lock (timers)
            {
                foreach (var timer in timers.Values)
                {
                    if (!timer.Running)
                        continue;
                    timer.Left -= gameTime.ElapsedGameTime;
                    // A frame that overshoots, e.g. 16 ms left minus 33 ms elapsed gives -17 ms,
                    // is clamped to zero.
                    if (timer.Left <= TimeSpan.Zero)
                    {
                        timer.Left = TimeSpan.Zero;
                        timer.Running = false;
                        timer.Elapsed = true;
                    }
                }
            }
        }

        private Timer Find(string name)
        {
            Timer timer;
            // TryGetValue leaves timer null for an absent name; Find takes no lock, and each
            // caller holds it and checks for null.
            timers.TryGetValue(name, out timer);
            return timer;
        }

        private static void Start(Timer timer, TimeSpan time)
        {
            timer.Left = time;
            timer.Running = true;
            // Clearing Elapsed here means a CheckTimerState after a restart cannot report the
            // previous run's expiry.
            timer.Elapsed = false;
        }
    }
}
