/*
 * SMS gateway settings: an endpoint, a username, a secret key and a sender nickname, each with a
 * built-in default.
 */
namespace ZenreZo.Library.ServiceModels.SmsService
{
    public class SmsConfig
    {
        public string Url { get; set; } = "https://routee.sayqal.uz/sms/";

        public string Username { get; set; } = "talnoren";

        public string Secretkey { get; set; } = "<SMS_SECRET_KEY>";

        public string NickName { get; set; } = "";
    }
}
