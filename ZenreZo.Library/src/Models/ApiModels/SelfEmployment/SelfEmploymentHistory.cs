/*
 * Records one step of a self-employment process: a SelfEmploymentStep, its optional date, and an
 * optional link with its own expiry plus a certificate code.
 */
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.SelfEmployment
{
    public class SelfEmploymentHistory
    {
        public string Name { get; set; }

        public SelfEmploymentStep Step { get; set; }

        public DateTime? Date { get; set; }

        public DateTime? LinkExpireDate { get; set; }

        public string? Link { get; set; }

        public string? CertificateCode { get; set; }

    }
}
