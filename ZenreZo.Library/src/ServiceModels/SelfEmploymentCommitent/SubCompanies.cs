/*
 * CommitentStartDate pairs a company tin and name with a start date; SubCommitentStats pairs a tin
 * and name with a count.
 */
namespace ZenreZo.Library.ServiceModels.SelfEmploymentCommitent
{
    public class CommitentStartDate
    {
        public string Tin { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public DateTime StartDate { get; set; }
    }

    public class SubCommitentStats
    {
        public string Tin { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public int Count { get; set; }
    }
}
