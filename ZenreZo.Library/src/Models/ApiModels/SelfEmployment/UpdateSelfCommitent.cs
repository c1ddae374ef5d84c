/*
 * Update payload for one person keyed by Pinfl: IsCommitent always has a value, while
 * IsSelfEmployment is nullable.
 */
namespace ZenreZo.Library.Models.ApiModels.SelfEmployment
{
    public class UpdateSelfCommitent
    {
        public bool IsCommitent { get; set; }

        public string? DriverApiId { get; set; } = "";

        public bool? IsSelfEmployment { get; set; }

        public string? Pinfl { get; set; }
    }
}
