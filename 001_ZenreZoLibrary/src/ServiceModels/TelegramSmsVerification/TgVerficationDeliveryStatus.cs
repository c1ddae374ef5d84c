namespace ZenreZo.Library.ServiceModels.TelegramSmsVerification
{
    /// <summary>
    /// Delivery status of a sent message. updated_at is read as milliseconds since the Unix epoch.
    /// </summary>
    public class TgVerficationDeliveryStatus
    {
        public int updated_at { get; set; }

        /// <summary>
        /// Rounds milliseconds to whole seconds, then converts to local time. For example, 1500
        /// becomes 2 seconds after the epoch, because Math.Round rounds halves to even.
        /// </summary>
        public DateTime updateDate { get {
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                dt = dt.AddSeconds(Math.Round(updated_at / 1000.0));
                return dt.ToLocalTime();
            } }

        public string status { get; set; } = "";
    }
}
