/*
 * Asks about several pinfls for one company tin; each result has a nullable IsSelfEmployment,
 * while IsCommitent always has a value.
 */
namespace ZenreZo.Library.ServiceModels.SelfEmploymentCommitent
{
    public class GetDatabaseModel
    {
        public List<string?> Pinfls { get; set; } = new();

        public string CompanyTin { get; set; } = "";
    }
    public class GetDatabaseModelResult
    {
        public string? Pinfl { get; set; }

        public bool? IsSelfEmployment { get; set; }

        public bool IsCommitent { get; set; }
    }
}
