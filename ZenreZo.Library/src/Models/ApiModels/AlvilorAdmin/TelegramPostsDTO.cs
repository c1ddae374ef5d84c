/*
 * Describes a post: its message text, its image list, the send start and optional end times, and a
 * display date derived from them.
 */
using System;
using System.Collections.Generic;

namespace ZenreZo.Library.Models.ApiModels.AlvilorAdmin
{
    public class TelegramPostsDTO
    {
        public int Id { get; set; }
        public string Message { get; set; } = "";

        public List<string> Imgs { get; set; } = new List<string>();

        public DateTime SendStart { get; set; }
        public DateTime? SendEnd { get; set; }

        /// <summary>
        /// Shows SendEnd when it has a value, otherwise SendStart, as a two-digit day, the current
        /// culture's abbreviated month name, a four-digit year and 24-hour time.
        /// </summary>
        public string Date
        {
            get
            {
                if (SendEnd.HasValue)
                {
                    return SendEnd.Value.ToString("dd-MMM yyyy HH:mm");
                }
                else
                {
                    return SendStart.ToString("dd-MMM yyyy HH:mm");
                }
            }
        }
    }
}
