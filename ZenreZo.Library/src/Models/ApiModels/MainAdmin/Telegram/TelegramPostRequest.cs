/*
 * Post request with a target park id, domain name, image paths and message; every reference
 * property starts null.
 */
using System;
using System.Collections.Generic;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.Telegram
{
    public class TelegramPostRequest
    {
        public Guid TaxiParkId { get; set; }
        public string DomainName { get; set; }

        public List<string> ImagePaths { get; set; }
        public string Message { get; set; }
    }
}
