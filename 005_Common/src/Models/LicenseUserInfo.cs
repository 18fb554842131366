namespace Common.Models
{
    /// <summary>
    /// The user details a licence request is made for.
    /// </summary>
    public class LicenseUserInfo
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
    }
}
