/*
 * Internal request data for an offline license: user and machine info with a product id.
 */
namespace Torrelia.License.Models.License
{
    internal class OfflineLicenseRequest
    {
        internal UserInfo UserInfo { get; set; }
        internal MachineInfo MachineInfo { get; set; }
        internal string ProductId { get; set; }
    }
}
