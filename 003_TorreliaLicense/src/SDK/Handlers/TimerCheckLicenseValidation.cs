/*
 * Wraps a repeating System.Timers.Timer that calls the given function on every tick, with Start
 * and Stop passed through to the timer. The function's return value is discarded.
 */
using Torrelia.License.SDK.Interfaces;
using System;
using System.Timers;

namespace Torrelia.License.SDK.Handlers
{
    internal class TimerCheckLicenseValidation : ITimerExecutor
    {
        public Timer Timer { get; }
        public Func<object> Action { get; private set; }

        public TimerCheckLicenseValidation(double interval, Func<object> action)
        {
            Timer = new Timer
            {
                AutoReset = true,
                Interval = interval
            };
            Timer.Elapsed += TimerElapsed;
            Action = action;
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            Action.Invoke();
        }

        public void Start()
        {
            Timer?.Start();
        }

        public void Stop()
        {
            Timer?.Stop();
        }
    }
}
