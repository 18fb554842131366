using System.Timers;

namespace Torrelia.License.SDK.Interfaces
{
    /// <summary>
    /// Timer mutator. Allows only start and stop a timer
    /// </summary>
    internal interface ITimerExecutor
    {
        /// <summary>
        /// Timer
        /// </summary>
        Timer Timer { get; }
        void Start();
        void Stop();
    }
}
