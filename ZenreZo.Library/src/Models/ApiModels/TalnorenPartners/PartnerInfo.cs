/*
 * Partner balance and overdraft as long values, as in SalaryPartnerBalance.
 */
namespace ZenreZo.Library.Models.ApiModels.TalnorenPartners
{
    public class PartnerInfo
    {
        public long Balance { get; set; }
        public long Overdraft { get; set; }
    }
}
