namespace ZenreZo.Library.ServiceModels.TelegramSmsVerification
{
    /// <summary>
    /// Request body for checking a code against an earlier request_id. The code is kept as the
    /// text the user entered, leading zeros included.
    /// </summary>
    public class TgVerificationCheck
    {
        public string request_id { get; set; } = "";

        public string code { get; set; } = "";
    }
}
