/*
 * Request for posting a message with optional images, addressed by a domain name and a taxi park
 * id.
 */
using System;
using System.Collections.Generic;

namespace ZenreZo.Library.Models.ApiModels.AlvilorAdmin
{
    public class TelegramPostRequest
    {
        /// <summary>
        /// Starts as Guid.Empty when the caller does not set it.
        /// </summary>
        public Guid TaxiParkId { get; set; } = Guid.Empty;
        public TelegramPostRequest()
        {

        }

        /// <summary>
        /// Sets only DomainName; ImagePaths and Message stay null.
        /// </summary>
        public TelegramPostRequest(string domainName)
        {
            DomainName = domainName;
        }

        public string DomainName { get; set; }

        public List<string> ImagePaths { get; set; }
        public string Message { get; set; }
    }
}
