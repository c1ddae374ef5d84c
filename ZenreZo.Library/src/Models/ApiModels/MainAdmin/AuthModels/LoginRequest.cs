namespace ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels
{
    /// <summary>
    /// Admin login form.
    /// </summary>
    public class LoginRequest
    {
        public string UserName { get; set; } = "";
        public string Password { get; set; } = "";
    }
}
