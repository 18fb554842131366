// Stand-in for the outside servers the archive calls (not the real services): the notary service
// (NotatyAPIURL), the PDF validation service (ValidationApiURL) and the two licence servers
// (LicenseActivationAPI, LicenseDMZPath). Start: dotnet run --project stubs/NotaryServer
using System;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace NotaryServer
{
    /// <summary>
    /// Reads the port and data folder from appsettings.json beside the program, starts the
    /// server on 127.0.0.1 and runs until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string baseDir = AppContext.BaseDirectory;
            ServerSettings settings = JsonSerializer.Deserialize<ServerSettings>(File.ReadAllText(Path.Combine(baseDir, "appsettings.json")));
            string dataFolder = Path.IsPathRooted(settings.DataFolder) ? settings.DataFolder : Path.Combine(baseDir, settings.DataFolder);

            using (NotaryServerHost host = new NotaryServerHost(dataFolder, settings.Port))
            {
                host.Start();
                Console.WriteLine($"NotaryServer listening on {host.Address}");
                Console.WriteLine($"  NotatyAPIURL         = {host.NotaryApiUrl}");
                Console.WriteLine($"  ValidationApiURL     = {host.ValidationApiUrl}");
                Console.WriteLine($"  LicenseActivationAPI = {host.LicenseActivationApiUrl} (refuses)");
                Console.WriteLine($"  LicenseDMZPath       = {host.LicenseDmzUrl} (refuses)");
                Console.WriteLine("Press Ctrl+C to stop.");

                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }

    public class ServerSettings
    {
        public int Port { get; set; }
        public string DataFolder { get; set; }
    }
}
