/*
 * Request to check a person's self-employment and commitent status against a company, a
 * registration source and a set of requested tins.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenreZo.Library.ServiceModels.SelfEmploymentCommitent
{
    public class CheckEmploymentAndCommintentReq
    {
        [Required]
        public string pinfl { get; set; } = "";

        [Required]
        public string companyTin { get; set; } = "";

        [Required]
        public string regSource { get; set; } = "";

        [Required]
        public List<string> requestedTins { get; set; } = new();

        /// <summary>
        /// Defaults to true, and the five-argument constructor does not set it, so it stays true
        /// there; Required on a non-nullable bool always passes.
        /// </summary>
        [Required]
        public bool UpdateDate { get; set; } = true;

        public CheckEmploymentAndCommintentReq() { }

        public CheckEmploymentAndCommintentReq(string pinfl, string companyTin, string regsource, List<string> reqTins, bool isCreateCommintent)
        {
            this.pinfl = pinfl;
            this.companyTin = companyTin;
            this.regSource = regsource;
            // Stores the caller's list reference, so later changes to that list show up here.
            this.requestedTins = reqTins;
            IsCreateCommintent = isCreateCommintent;
        }

        [Required]
        public bool IsCreateCommintent { get; set; }
    }
}
