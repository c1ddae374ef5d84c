/*
 * Pairs a source string with counts of successful and unsuccessful items, both typed decimal
 * rather than integer.
 */
namespace ZenreZo.Library.Models.ApiModels.SelfEmployment
{
    public class ClaimCountModel
    {
        public string Source { get; set; }

        public decimal SuccessCount { get; set; }

        public decimal NotSuccessCount { get; set; }
    }
}
