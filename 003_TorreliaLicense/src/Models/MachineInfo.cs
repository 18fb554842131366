/*
 * Holds the machine criteria that Manager.ApplyOfflineRequest puts into an offline license
 * request.
 */
using Torrelia.License.Interfaces;
using System.Collections.Generic;

namespace Torrelia.License.Models
{
    internal class MachineInfo
    {
        internal IEnumerable<IMachineCriteria> MachineCriteria { get; set; }
    }
}
