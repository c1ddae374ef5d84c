/*
 * Verification service settings: an access token and a base URL, both empty by default.
 */
namespace ZenreZo.Library.ServiceModels.TelegramSmsVerification
{
    public class TgSMSVerificationConfig
    {
        public string Token { get; set; } = "";

        public string Url { get; set; } = "";
    }
}
