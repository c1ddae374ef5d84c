/*
 * Card token with holder name and phone, all empty by default.
 */
namespace ZenreZo.Library.Models.ApiModels.TalnorenPartners
{
    public class CardData
    {
        public string Token { get; set; } = "";
        public string HolderName { get; set; } = "";
        public string Phone { get; set; } = "";
    }
}
