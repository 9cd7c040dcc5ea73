/*
 * Username and password pair with no persistence attributes.
 */
namespace InfoGeoApp.Models
{
    public class User
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
