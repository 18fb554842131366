/*
 * Builds a machine criterion from the computer's NetBIOS name: a machine named HOST1 gives
 * MACHINE_NAME[HOST1]. The useWmicCmd flag is ignored. If the name cannot be read, the error is
 * logged and an empty string is returned.
 */
using Torrelia.License.Interfaces;
using Torrelia.License.SDK.Interfaces;
using System;

namespace Torrelia.License.Models.MachinesCriteria
{
    internal class MachineNameUniqueID : IMachineCriteria, IReflection
    {
        private Action<string> _logE;

        public MachineNameUniqueID(Action<string> logE)
        {
            _logE = logE;
        }
        public string Get(bool useWmicCmd)
        {
            try
            {
                return $"MACHINE_NAME[{Environment.MachineName}]";
            }
            catch (Exception ex)
            {
                _logE("Torrelia.License | MachineNameUniqueID | Error --- " + ex.Message + "\n" + ex.StackTrace);
                return string.Empty;
            }
        }
    }
}
