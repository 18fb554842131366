// Stand-in for AutoUpdater.NET (not served as a package): only the members MainWindow calls.
// Start reads the update XML (<item><version/><url/></item>) in the background, compares its
// version with InstalledVersion and raises CheckForUpdateEvent on the caller's thread;
// DownloadUpdate downloads the installer and starts it. Errors are not reported (no event).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; internal set; }

        internal string DownloadURL { get; set; }
    }

    public static class AutoUpdater
    {
        public static Version InstalledVersion;

        public static string AppTitle;

        public static IWebProxy Proxy;

        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        public static void Start(string appCast)
        {
            var context = SynchronizationContext.Current;
            Task.Run(() =>
            {
                UpdateInfoEventArgs args;
                try
                {
                    args = readAppCast(appCast);
                }
                catch (Exception)
                {
                    return;
                }

                if (context != null)
                    context.Post(_ => CheckForUpdateEvent?.Invoke(args), null);
                else
                    CheckForUpdateEvent?.Invoke(args);
            });
        }

        public static bool DownloadUpdate(UpdateInfoEventArgs args)
        {
            using (var client = createClient())
            {
                var fileName = Path.GetFileName(new Uri(args.DownloadURL).LocalPath);
                var installerPath = Path.Combine(Path.GetTempPath(), string.IsNullOrEmpty(fileName) ? "NotaryUpdate.exe" : fileName);
                File.WriteAllBytes(installerPath, client.GetByteArrayAsync(args.DownloadURL).Result);
                Process.Start(new ProcessStartInfo(installerPath) { UseShellExecute = true });
                return true;
            }
        }

        private static UpdateInfoEventArgs readAppCast(string appCast)
        {
            using (var client = createClient())
            {
                var item = XDocument.Parse(client.GetStringAsync(appCast).Result).Root;
                var version = new Version(item.Element("version").Value.Trim());
                var url = item.Element("url").Value.Trim();
                return new UpdateInfoEventArgs
                {
                    DownloadURL = new Uri(new Uri(appCast), url).ToString(),
                    IsUpdateAvailable = InstalledVersion == null || version > InstalledVersion
                };
            }
        }

        private static HttpClient createClient()
        {
            var handler = new HttpClientHandler();
            if (Proxy != null)
            {
                handler.Proxy = Proxy;
                handler.UseProxy = true;
            }
            return new HttpClient(handler);
        }
    }
}
