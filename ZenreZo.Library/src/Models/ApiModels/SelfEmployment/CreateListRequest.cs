/*
 * Carries a paged, date-bounded list query: skip and take select a window of results, dateFrom and
 * dateTo bound it, and onlySuccess narrows it.
 */
namespace ZenreZo.Library.Models.ApiModels.SelfEmployment
{
    public class CreateListRequest
    {
        public string from { get; set; }

        public string? pinfl { get; set; }

        public int skip { get; set; }

        public int take { get; set; }

        public bool onlySuccess { get; set; }

        public DateTime dateFrom { get; set; }

        public DateTime dateTo { get; set; }
    }
}
