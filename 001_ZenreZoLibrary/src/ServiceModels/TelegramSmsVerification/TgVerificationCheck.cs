namespace ZenreZo.Library.ServiceModels.TelegramSmsVerification
{
    /// <summary>
    /// Request body for checking a code against an earlier request_id. The code is numeric here, so
    /// any leading zeros are not kept.
    /// </summary>
    public class TgVerificationCheck
    {
        public string request_id { get; set; } = "";

        public int code { get; set; }
    }
}
