/*
 * Builds a Process for the given program and arguments without starting it. Shell execution is off
 * and standard output is redirected, so the caller can read output after Start.
 */
using System.Diagnostics;

namespace Torrelia.License.Helpers
{
    public class CreateProcessHelper
    {
        public static Process CreateProcess(string fileName, string args)
        {
            Process proc = new Process();
            ProcessStartInfo startinfo = new ProcessStartInfo();
            // A case-insensitive substring test: any file name containing "cmd" gets no window,
            // and others get a hidden window style.
            if (fileName.ToLower().Contains("cmd"))
            {
                startinfo.CreateNoWindow = true;
                startinfo.UseShellExecute = false;
            }
            else
            {
                startinfo.WindowStyle = ProcessWindowStyle.Hidden;
            }

            startinfo.FileName = fileName;
            startinfo.Arguments = args;
            proc.StartInfo = startinfo;
            // Applies to both branches; redirecting standard output requires UseShellExecute to be
            // false.
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
            return proc;
        }
    }
}
