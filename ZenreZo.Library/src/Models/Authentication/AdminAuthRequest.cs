/*
 * Login request made of a domain and an admin token, both empty by default.
 */
namespace ZenreZo.Library.Models.Authentication
{
    public class AdminAuthRequest
    {
        public string Domain { get; set; } = "";
        public string AdminToken { get; set; } = string.Empty;
    }
}
