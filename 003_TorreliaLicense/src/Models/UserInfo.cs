namespace Torrelia.License.Models
{
    /// <summary>
    /// The customer details of a license request. SaveUserInfo stores each property as a row
    /// named after it; GetUserInfo finds them again by the Consts names.
    /// </summary>
    public class UserInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Company { get; set; }
    }
}
