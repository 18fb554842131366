/*
 * Builds a machine criterion from the processor ID, as PROCESSOR_ID[value,] with a trailing comma
 * in both branches. Without useWmicCmd, it reads processorID from the first win32_processor WMI
 * instance. With useWmicCmd, it runs wmic through CMD.exe and strips the command output. Get
 * catches all exceptions, so the command path also logs and returns an empty string on failure.
 */
using Torrelia.License.Helpers;
using Torrelia.License.Interfaces;
using Torrelia.License.SDK.Interfaces;
using System;
using System.Diagnostics;
using System.Management;

namespace Torrelia.License.Models.MachinesCriteria
{
    internal class ProcessorUniqueID : IMachineCriteria, IReflection
    {
        
        private Action<string> _logE;


        public ProcessorUniqueID(Action<string> logE)
        {
            _logE = logE;
        }
        public string Get(bool useWmicCmd)
        {
            try
            {
                if (!useWmicCmd)
                {

                    var mc = new ManagementClass("win32_processor");
                    var moc = mc.GetInstances();
                    string processor_id = string.Empty;
                    foreach (var prop in moc)
                    {
                        try
                        {
                            // Only the first processor is read. A missing value throws and returns
                            // an empty string at once, without logging.
                            processor_id = processor_id + prop.Properties["processorID"].Value.ToString() + ",";
                            break;
                        }
                        catch (Exception)
                        {
                            return string.Empty;
                        }
                    }
                    if (string.IsNullOrEmpty(processor_id)) return string.Empty;
                    return $"PROCESSOR_ID[{processor_id}]";
                }
                else
                {
                    return getPROCESSOR_IDCMDProcess();
                }
            }
            catch (Exception ex)
            {
                _logE("Torrelia.License | ProcessorUniqueID | Error --- " + ex.Message + "\n" + ex.StackTrace);
                return string.Empty;
            }
        }

        private string getPROCESSOR_IDCMDProcess()
        {
            var process = CreateProcessHelper.CreateProcess("CMD.exe", "/C wmic cpu get ProcessorId");
            // Blocks until the command exits. The output is read only after that.
            process.Start();
            process.WaitForExit();
            // Replace is case-sensitive and works on the whole output. Whatever is left after
            // removing the exact text PROCESSOR_ID, carriage returns, line feeds and spaces goes
            // inside the brackets.
            var PROCESSOR_ID = process.StandardOutput.ReadToEnd()
                        .Replace("PROCESSOR_ID", string.Empty)
                        .Replace("\r", string.Empty)
                        .Replace("\n", string.Empty)
                        .Replace(" ", string.Empty);
            return $"PROCESSOR_ID[{PROCESSOR_ID},]";
        }
    }
}
