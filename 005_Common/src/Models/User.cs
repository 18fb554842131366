/*
 * User model holding only a string identifier.
 */
namespace Common.Models
{
    public class User
    {
        public string Id { get; set; }
    }
}
