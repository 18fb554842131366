// Stand-in for Topshelf (Topshelf.Runtime): only the members 003_TorreliaLicense calls (SDK/Handlers/TimerFactoryHandler.cs).
namespace Topshelf.Runtime
{
    public interface HostSettings
    {
    }

    public delegate T ServiceFactory<out T>(HostSettings settings) where T : class;
}
