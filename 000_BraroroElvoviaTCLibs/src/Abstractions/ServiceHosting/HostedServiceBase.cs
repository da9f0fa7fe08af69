using System;
using System.Threading;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Microsoft.Extensions.Hosting;

namespace Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting
{
    /// <summary>
    /// Background service that can run its work on a timer.
    /// </summary>
    public abstract class HostedServiceBase : BackgroundService
    {
        private Timer timer;
        private TimerOptions options;

        /// <summary>
        /// Starts the timer; each tick runs <see cref="OnTimerElapsed"/>, and the next tick is
        /// scheduled when it ends, whether it failed or not.
        /// </summary>
        protected void StartTimer(TimerOptions options)
        {
            this.options = options ?? throw new ArgumentNullException(nameof(options));
            timer = new Timer(Tick, null, options.DueTime, Timeout.Infinite);
        }

        /// <summary>The work of one tick.</summary>
        protected abstract void OnTimerElapsed(object state);

        /// <inheritdoc/>
        public override void Dispose()
        {
            timer?.Dispose();
            base.Dispose();
        }

        private void Tick(object state)
        {
            try
            {
                OnTimerElapsed(state);
            }
            catch (Exception ex)
            {
                Logger.Error($"Error on timer elapsed: {ex}");
            }

            try
            {
                timer.Change(options.Period, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
                // The service stopped during the tick.
            }
        }
    }
}
