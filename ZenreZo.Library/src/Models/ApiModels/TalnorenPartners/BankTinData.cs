/*
 * Bank and tax-registration details for a tin; the flags and ns codes are nullable, so an absent
 * value stays null rather than becoming false or zero.
 */
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.TalnorenPartners
{
    public class BankTinData
    {
        public string name { get; set; }
        public string personalNum { get; set; }
        public string mfo { get; set; }
        public string account { get; set; }
        public string shortName { get; set;}
        public string tin { get; set; }
        public string address { get; set;}
        public bool? selfEmployment { get; set; }
        public bool? privateNotary { get; set;}
        public int? ns10Code { get; set; }
        public int? ns11Code { get; set; }
    }
}
