// Stand-in for Topshelf (the Windows service host): only the members 003_TorreliaLicense calls
// (SDK/Handlers/TimerFactoryHandler.cs). HostFactory.Run builds each configured service once,
// runs its start action and returns Ok without blocking; it installs no Windows service.
using System;
using System.Collections.Generic;
using Topshelf.Runtime;

namespace Topshelf
{
    public enum TopshelfExitCode
    {
        Ok = 0,
    }

    public interface ServiceConfigurator<T> where T : class
    {
        void ConstructUsing(ServiceFactory<T> serviceFactory);
        void WhenStarted(Action<T> start);
        void WhenStopped(Action<T> stop);
    }

    public interface HostConfigurator
    {
        void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class;
        void RunAsLocalSystem();
    }

    public static class HostFactory
    {
        public static TopshelfExitCode Run(Action<HostConfigurator> configure)
        {
            var host = new Host();
            configure(host);
            foreach (var start in host.Starts)
                start();
            return TopshelfExitCode.Ok;
        }

        private class Host : HostConfigurator, HostSettings
        {
            internal readonly List<Action> Starts = new List<Action>();

            public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
            {
                var service = new Service<T>();
                configure(service);
                Starts.Add(() =>
                {
                    T instance = service.Factory?.Invoke(this);
                    service.Start?.Invoke(instance);
                });
            }

            public void RunAsLocalSystem()
            {
            }
        }

        private class Service<T> : ServiceConfigurator<T> where T : class
        {
            internal ServiceFactory<T> Factory;
            internal Action<T> Start;
            internal Action<T> Stop;

            public void ConstructUsing(ServiceFactory<T> serviceFactory) => Factory = serviceFactory;
            public void WhenStarted(Action<T> start) => Start = start;
            /// <summary>
            /// The stop action is stored but never run in this stub. Topshelf runs it when the host
            /// stops.
            /// </summary>
            public void WhenStopped(Action<T> stop) => Stop = stop;
        }
    }
}
