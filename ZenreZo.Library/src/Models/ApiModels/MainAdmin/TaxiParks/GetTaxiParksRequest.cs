/*
 * Paging, search, sort and filter parameters for listing taxi parks; Status and OnlyTaxi are
 * nullable and can be left unset.
 */
namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    public class GetTaxiParksRequest
    {
        public int skip { get; set; }
        public int take { get; set; }
        public string query { get; set; } = "";
        public bool isAscending { get; set; }
        public TaxiParkStatus? Status { get; set; }
        public bool? OnlyTaxi { get; set; }
        public Sortby Sortby { get; set; }
    }
}
