/*
 * Card registration request and its SMS confirmation; the string fields start empty and Validity
 * starts as DateTime.MinValue.
 */
using System;

namespace ZenreZo.Library.Models.ApiModels.TalnorenPartners
{
    public class ConfirmRequest
    {
        public string CardToken { get; set; } = "";
        public string SmsConfirmation { get; set; }  = "";
    }

    public class CreateCardRequest
    {
        public string Number { get; set; } = "";
        public DateTime Validity { get; set; }
        public string Token { get; set; } = "";
        public int UserId { get; set; }
    }
}
