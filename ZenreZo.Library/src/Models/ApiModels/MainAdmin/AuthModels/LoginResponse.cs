using System;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels
{
    /// <summary>
    /// Token answer. The admin login fills expiryTime, the park token answer fills expiryDate.
    /// </summary>
    public class LoginResponse
    {
        public string token { get; set; }
        public string role { get; set; }
        public DateTime? expiryTime { get; set; }
        public DateTime expiryDate { get; set; }
    }
}
