namespace ZenreZo.Library.ServiceModels.TelegramSmsVerification
{
    /// <summary>
    /// Verification status. It also records the code the user entered.
    /// </summary>
    public class TgVerificationSMSStatus
    {
        public int updated_at { get; set; }

        /// <summary>
        /// Converts updated_at the same way as the delivery status: epoch milliseconds rounded to
        /// seconds, shown in local time.
        /// </summary>
        public DateTime updateDate
        {
            get
            {
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                dt = dt.AddSeconds(Math.Round(updated_at / 1000.0));
                return dt.ToLocalTime();
            }
        }

        public string status { get; set; } = "";

        public string code_entered { get; set; } = "";
    }
}
