/*
 * Login form model. Required rejects empty strings, so Login and Password fail validation until
 * they are filled. ConfirmCode has no default and may be null.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenreZo.Library.Models.Authentication
{
    public class AuthenticationUserModel
    {
        [Required(ErrorMessage = "Login name is required.")]
        public string Login { get; set; } = "";

        [Required(ErrorMessage = "Password is required.")]
        public string Password { get; set; } = "";

        public string ConfirmCode { get; set; }

        public string Domain { get; set; } = "";

        public bool RememberMe { get; set; }
    }
}
