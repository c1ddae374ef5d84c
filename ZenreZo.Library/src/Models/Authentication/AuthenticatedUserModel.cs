/*
 * Login result: a token with issue and expiry times, whether an SMS was sent, and a free-text info
 * message.
 */
using System;

namespace ZenreZo.Library.Models.Authentication
{
    public class AuthenticatedUserModel
    {
        public string token { get; set; }

        public DateTime dateTime { get; set; }

        public DateTime expiry { get; set; }

        public bool IsSmsSend { get; set; }

        public string Info { get; set; }
    }
}
