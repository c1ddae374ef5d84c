/*
 * Request body carrying only a phone number, used to check whether a message can be sent.
 */
namespace ZenreZo.Library.ServiceModels.TelegramSmsVerification
{
    public class TgCheckSendAbility
    {
        public string phone_number { get; set; } = "";
    }
}
