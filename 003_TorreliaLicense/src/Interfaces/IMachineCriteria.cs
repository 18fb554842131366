/*
 * Returns one machine criterion as a string and also exposes the IReflection members.
 */
using Torrelia.License.SDK.Interfaces;

namespace Torrelia.License.Interfaces
{
    internal interface IMachineCriteria : IReflection
    {
        string Get(bool useWmicCmd);
    }
}
