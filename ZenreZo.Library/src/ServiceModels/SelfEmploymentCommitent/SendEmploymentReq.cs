/*
 * Batch request for one company tin and source that lists persons by pinfl, each with an optional
 * last transaction date.
 */
namespace ZenreZo.Library.ServiceModels.SelfEmploymentCommitent
{
    public class SendEmploymentReq
    {
        public bool IsCreateCommintent { get; set; }

        public List<PersonData> Pinfls { get; set; } = new();

        public string CompanyTin { get; set; } = "";

        public string regSource { get; set; } = "";

    }
    public class PersonData
    {
        public string? Pinfl { get; set; }
        public DateTime? LastTransactionDate { get; set; }
    }
}
