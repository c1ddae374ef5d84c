/*
 * Send request. phone_number is Required, so its empty default fails validation; code_length
 * defaults to 6 and ttl to 600.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenreZo.Library.ServiceModels.TelegramSmsVerification
{
    public class TgSendVerificationMessage
    {
        [Required]
        public string phone_number { get; set; } = "";

        public string request_id { get; set; } = "";

        public string sender_username { get; set; } = "";

        public string code { get; set; } = "";

        public int code_length { get; set; } = 6;

        public string callback_url { get; set; } = "";

        public int ttl { get; set; } = 600;
    }
}
