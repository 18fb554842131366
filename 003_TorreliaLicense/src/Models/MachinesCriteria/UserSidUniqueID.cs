/*
 * Builds a criterion labelled USER_SID whose value is the volume serial number of drive C:.
 * Without useWmicCmd, it reads VolumeSerialNumber from the win32_logicaldisk WMI object for C:.
 * With useWmicCmd, it runs wmic through CMD.exe and strips the output. Any exception, such as the
 * WMI object failing to load, is logged and yields an empty string.
 */
using Torrelia.License.Helpers;
using Torrelia.License.Interfaces;
using Torrelia.License.SDK.Interfaces;
using System;
using System.Management;
using System.Text;

namespace Torrelia.License.Models.MachinesCriteria
{
    internal class UserSidUniqueID : IMachineCriteria, IReflection
    {
        private Action<string> _logE;

        public UserSidUniqueID(Action<string> logE)
        {
            _logE = logE;
        }
        public string Get(bool useWmicCmd)
        {
            try
            {
                if (!useWmicCmd)
                {
                    var results = new StringBuilder();


                    ManagementObject managementObject = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
                    managementObject.Get();
                   
                    // A null property value makes Append add nothing, so the result is USER_SID[]
                    // rather than an empty string.
                    return results.Append("USER_SID[").Append(managementObject["VolumeSerialNumber"]).Append("]").ToString();

                }
                else
                {
                    return getUSER_SIDProcess();
                }
            }
            catch (Exception ex)
            {
                _logE("Torrelia.License | UserSidUniqueID | Error --- " + ex.Message + "\n" + ex.StackTrace);
                return string.Empty;
            }
        }

        private string getUSER_SIDProcess()
        {
            var process = CreateProcessHelper.CreateProcess("CMD.exe", "/C wmic logicaldisk where deviceid='c:' get volumeserialnumber");
            process.Start();
            process.WaitForExit();
            // Removes the exact text USER_SID plus carriage returns, line feeds and spaces. Unlike
            // the processor format, the result has no trailing comma.
            var USER_SID = process.StandardOutput.ReadToEnd()
                        .Replace("USER_SID", string.Empty)
                        .Replace("\r", string.Empty)
                        .Replace("\n", string.Empty)
                        .Replace(" ", string.Empty);
            return $"USER_SID[{USER_SID}]";
        }
    }
}
