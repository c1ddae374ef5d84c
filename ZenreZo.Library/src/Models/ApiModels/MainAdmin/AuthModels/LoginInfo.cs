using System;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels
{
    /// <summary>
    /// Signed-in admin, kept as JSON in the loginData cookie.
    /// </summary>
    public class LoginInfo
    {
        public string token { get; set; }
        public string UserName { get; set; }
        public string userRole { get; set; }
        public DateTime? expiryTime { get; set; }
    }
}
