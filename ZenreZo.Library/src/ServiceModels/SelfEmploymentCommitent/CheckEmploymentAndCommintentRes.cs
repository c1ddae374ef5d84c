/*
 * Returns a person's self-employment and commitent state for one company, with activities,
 * sub-companies and history entries. A SubCommintetnCompanies entry can be built from a response
 * by copying its company-level fields.
 */
using ZenreZo.Library.Models.ApiModels.SelfEmployment;

namespace ZenreZo.Library.ServiceModels.SelfEmploymentCommitent
{
    public class CheckEmploymentAndCommintentRes
    {
        public int PersonId { get; set; }

        public string Pinfl { get; set; } = "";

        public string FullName { get; set; } = "";

        public string CompanyName { get; set; } = "";

        public bool isSelEmpolyed { get; set; }

        /// <summary>
        /// Three-state view. It is true when isSelEmpolyed is set. Otherwise it is false if any
        /// activity with Code 23 or 73 is marked IsCancled, and null in every other case. For
        /// example, a person who is not self-employed and has a cancelled code-73 activity gives
        /// false, while one with only code-10 activities gives null.
        /// </summary>
        public bool? FrontIsSelfEmployment
        {
            get
            {

                if (!isSelEmpolyed)
                {

                    if (Activities.Count > 0 && Activities.Any(w => (w.Code == 23 || w.Code == 73) && w.IsCancled))
                        return false;

                    return null;
                }
                return true;
            }
        }

        public string CompanyTin { get; set; }  = "";

        public bool isCommintentCompany { get; set; }

        public string SelfEmploymentDoc { get; set; } = "";

        public DateTime? CreateDate { get; set; }

        public DateTime? UpdateDate { get; set; }

        public DateTime? CommitentCreateDate { get; set; }

        public List<PersonActivityResponse> Activities { get; set; } = new();

        public List<SubCommintetnCompanies> SubCommintetnCompanies { get; set; } = new();

        public List<SelfEmploymentHistory> SelfEmploymentHistories { get; set; } = new();
    }

    public class SubCommintetnCompanies
    {
        public SubCommintetnCompanies() { }

        /// <summary>
        /// CreateDate comes from CommitentCreateDate, not from the response's CreateDate; a null
        /// tin or name becomes an empty string, and Id stays empty.
        /// </summary>
        public SubCommintetnCompanies(CheckEmploymentAndCommintentRes commintentData)
        {
            Tin = commintentData.CompanyTin ?? "";
            Name = commintentData.CompanyName ?? "";
            IsActive = commintentData.isCommintentCompany;
            UpdteDate = commintentData.UpdateDate;
            CreateDate = commintentData.CommitentCreateDate;
        }

        public string Id { get; set; } = "";
        public string Tin { get; set; } = "";
        public string Name { get; set; } = "";
        public bool IsActive { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? UpdteDate { get; set; }
    }
}
