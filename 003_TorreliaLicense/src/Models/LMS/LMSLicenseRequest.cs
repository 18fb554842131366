using System;

namespace Torrelia.License.Models.LMS
{
    /// <summary>
    /// License request as read by the LMS: user details plus one hash per machine criterion.
    /// </summary>
    internal class LMSLicenseRequest
    {
        public string ProductId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public DateTime CreationTime { get; set; }
        public string[] Hash { get; set; }
    }
}
