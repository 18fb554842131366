/*
 * Builds a criterion labelled MOTHERBOARD_ID. Without useWmicCmd, it reads the SerialNumber
 * property of the first win32_processor WMI instance and formats it as MOTHERBOARD_ID[value,].
 * With useWmicCmd, it returns fixed text that does not depend on the machine. Failures return an
 * empty string, but only exceptions outside the per-instance read are logged.
 */
using Torrelia.License.Interfaces;
using Torrelia.License.SDK.Interfaces;
using System;
using System.Management;

namespace Torrelia.License.Models.MachinesCriteria
{
    internal class MotherboardUniqueID: IMachineCriteria, IReflection
    {
        private Action<string> _logE;


        public MotherboardUniqueID(Action<string> logE)
        {
            _logE = logE;
        }
        public string Get(bool useWmicCmd)
        {
            try
            {
                if (!useWmicCmd)
                {
                    var mbs = new ManagementClass("win32_processor");
                    var processor_id = string.Empty;
                    var instances = mbs.GetInstances();
                    if (instances != null)
                    {
                        foreach (var prop in instances)
                        {
                            try
                            {
                                // The break means only the first instance is read. A null property
                                // value throws here and returns an empty string without logging.
                                processor_id = processor_id + prop.Properties["SerialNumber"].Value.ToString() + ",";
                                break;
                            }
                            catch
                            {
                                return string.Empty;
                            }
                        }
                        // No instances also ends here: the loop never runs, processor_id stays
                        // empty, and the result is an empty string.
                        if (processor_id == string.Empty) return string.Empty;
                        return $"MOTHERBOARD_ID[{processor_id}]";
                    }
                    return string.Empty;
                }
                else
                {
                    return getMOTHERBOARD_IDProcess();
                }
            }
            catch (Exception ex)
            {
                _logE("Torrelia.License | MotherboardUniqueID | Error --- " + ex.Message + "\n" + ex.StackTrace);
                return string.Empty;
            }
        }

        private string getMOTHERBOARD_IDProcess()
        {
            return $"MOTHERBOARD_ID[ ,]";
        }
    }
}
