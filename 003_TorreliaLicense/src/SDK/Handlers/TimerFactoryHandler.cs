/*
 * Hosts a timer as a Topshelf service running as Local System. HostFactory.Run blocks until the
 * service ends and returns its exit code. The service instance is the value returned by running
 * the operation once at construction, and service start and stop map to the timer. Errors are
 * logged and then rethrown.
 */
using Torrelia.License.SDK.Interfaces;
using Topshelf;
using System;
using Topshelf.Runtime;

namespace Torrelia.License.SDK.Handlers
{
    internal class TimerFactoryHandler
    {
        public static TopshelfExitCode SetTimerOpertaionAndExecute(ITimerExecutor timer, ITimerOpertaion opertaion, object obj, Action<string> logger = null)
        {
            try
            {
                var rc = HostFactory.Run(x =>
                {
                    x.Service<object>(s =>
                    {
                        s.ConstructUsing(new ServiceFactory<object>((HostSettings t) => opertaion.Opertaion(obj)));
                        s.WhenStarted(t => timer.Start());
                        s.WhenStopped(t => timer.Stop());
                    });

                    x.RunAsLocalSystem();
                });

                return rc;
            }
            catch (Exception ex)
            {
                logger?.Invoke($"Torrelia.License | {ex} ");
                throw;
            }
        }
    }
}
