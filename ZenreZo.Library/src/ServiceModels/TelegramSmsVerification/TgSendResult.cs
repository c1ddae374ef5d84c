/*
 * Reply to a send: request id, cost, remaining balance and phone, plus delivery and verification
 * status objects whose Unix-second times convert to local time.
 */
namespace ZenreZo.Library.ServiceModels.TelegramSmsVerification
{
    public class TgSendResult
    {
        public string request_id { get; set; } = "";

        public float request_cost { get; set; }

        public float remaining_balance { get; set; }

        public string phone_number { get; set; } = "";

        public TgVerficationDeliveryStatus delivery_status { get; set; }

        public TgVerificationSMSStatus verification_status { get; set; }
    }
}
