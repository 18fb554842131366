/*
 * IRequest payload that carries a customer hash and a LicenseStatus, using lowercase property
 * names.
 */
using Torrelia.License.Enums;
using Torrelia.License.Interfaces;

namespace Torrelia.License.Models.LMS_DMZ
{
    internal class LicenseDTO : IRequest
    {  
        public string customerHash { get; set; }
        public LicenseStatus licenseStatus { get; set; }
    }
}
