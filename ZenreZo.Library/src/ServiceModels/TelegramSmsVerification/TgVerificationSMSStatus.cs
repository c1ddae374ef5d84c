namespace ZenreZo.Library.ServiceModels.TelegramSmsVerification
{
    /// <summary>
    /// Verification status. It also records the code the user entered.
    /// </summary>
    public class TgVerificationSMSStatus
    {
        public long updated_at { get; set; }

        /// <summary>
        /// Converts updated_at the same way as the delivery status: Unix seconds, shown in local
        /// time.
        /// </summary>
        public DateTime updateDate
        {
            get
            {
                return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(updated_at).ToLocalTime();
            }
        }

        public string status { get; set; } = "";

        public string code_entered { get; set; } = "";
    }
}
