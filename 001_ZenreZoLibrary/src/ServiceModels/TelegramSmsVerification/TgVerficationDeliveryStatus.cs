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
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                dt = dt.AddSeconds(updated_at);
                return dt.ToLocalTime();
            } }

        public string status { get; set; } = "";
    }
}
