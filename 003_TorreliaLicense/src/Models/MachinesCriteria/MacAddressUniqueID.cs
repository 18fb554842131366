/*
 * Builds a machine criterion from the MAC address of the first Ethernet adapter that is up, in the
 * form MAC_ADDRESS[...]. The useWmicCmd flag is ignored. An empty string is returned when no such
 * adapter exists, when its address is empty, or when the lookup throws. Only the exception case is
 * logged.
 */
using Torrelia.License.Interfaces;
using Torrelia.License.SDK.Interfaces;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace Torrelia.License.Models.MachinesCriteria
{

    internal class MacAddressUniqueID: IMachineCriteria, IReflection
    {
        private Action<string> _logE;


        public MacAddressUniqueID(Action<string>logE)
        {
            _logE = logE;
        }
        public string Get(bool useWmicCmd)
        {
            StringBuilder results = new StringBuilder(string.Empty);
            try
            {
                // PhysicalAddress.ToString gives hex digits with no separators, so
                // 00-11-22-AA-BB-CC becomes MAC_ADDRESS[001122AABBCC]. Adapters are taken in the
                // order GetAllNetworkInterfaces returns them.
                string macAddress = NetworkInterface.GetAllNetworkInterfaces().Where(x => x.NetworkInterfaceType == NetworkInterfaceType.Ethernet && x.OperationalStatus == OperationalStatus.Up)?.FirstOrDefault()?.GetPhysicalAddress().ToString();
                if (!string.IsNullOrEmpty(macAddress))
                {
                    results.Append("MAC_ADDRESS[").Append(macAddress).Append("]");
                    return results.ToString();
                }
            }
            catch (Exception ex)
            {
                _logE("Torrelia.License | MacAddressUniqueID | Error --- " + ex.Message + "\n" + ex.StackTrace);
                return results.ToString();
            }
            
            return results.ToString();
        }

    }

}
