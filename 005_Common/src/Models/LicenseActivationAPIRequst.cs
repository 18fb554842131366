namespace Common.Models
{
    /// <summary>
    /// Body of the licence activation request to the licence activation API.
    /// </summary>
    public class LicenseActivationAPIRequst
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string PrivateId { get; set; }
        public string ProductId { get; set; }
        public string HashedLicenseRequest { get; set; }
    }
}
