/*
 * Describes a created claim as a check returns it, with nearly every field nullable, and defines
 * ClaimStatus, the stage the claim is in.
 */
namespace ZenreZo.Library.Models.ApiModels.SelfEmployment
{
    public class SelfEmploymentCreateCheckRes
    {
        public Guid? key { get; set; }
        public string? personName { get; set; }
        public string? pinfl { get; set; }
        public string? phone { get; set; }
        public string? source { get; set; }
        public int? regionCode { get; set; }
        public int? districtCode { get; set; }
        public int? villageCode { get; set; }
        public string? address { get; set; }
        public List<int>? actTypes { get; set; }
        public List<SelfEmploymentActTypes>? existActs { get; set; }
        public string? certificateCode { get; set; }
        /// <summary>
        /// Not nullable, so an unset value reads as created, the enum's first member.
        /// </summary>
        public ClaimStatus status { get; set; }
        public DateTime? expireDate { get; set; }
    }

    /// <summary>
    /// Members take implicit values by position, with created as 0 and Disconnected as 13, so
    /// inserting or reordering members changes their numeric values; registered and Registered are
    /// separate members.
    /// </summary>
    public enum ClaimStatus
    {
        created,
        waitingApprove,
        packageRegFailed,
        packageRegistering,
        packageChecking,
        registeringFailed,
        registering,
        registered,
        cancelled,
        cancelling,
        cancelFailed,
        Pending,
        Registered,
        Disconnected,
    }
}
