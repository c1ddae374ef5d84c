/*
 * Top-up request naming a driver, its ApiId, an invoice id and an integer Amount.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.PaynetModel
{
    public class FillRequest
    {
        public string DriverId { get; set; }
        public int Amount { get; set; }
        public string ApiId { get; set; }
        public string InvoiceId { get; set; }
    }
}
