namespace ZenreZo.Library.ServiceModels.TelegramSmsVerification
{
    /// <summary>
    /// Delivery status of a sent message. updated_at is the Unix time of the last
    /// update, in seconds.
    /// </summary>
    public class TgVerficationDeliveryStatus
    {
        public long updated_at { get; set; }

        /// <summary>
        /// Converts the seconds since the epoch to local time.
        /// </summary>
        public DateTime updateDate { get {
                return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(updated_at).ToLocalTime();
            } }

        public string status { get; set; } = "";
    }
}
