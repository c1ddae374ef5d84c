/*
 * Reports whether a person is self-employed, with their activities; activities starts empty, and
 * each Activity keeps its creation time as unparsed text.
 */
namespace ZenreZo.Library.Models.ApiModels.SelfEmployment
{
    public class SelfEmploymentCheckResponse
    {
        public string? personalNum { get; set; }
        public string? fullName { get; set; }
        public string? phoneNumber { get; set; }
        public bool isSelfEmployed { get; set; }
        public List<Activity> activities { get; set; } = new();
    }

    public class Activity
    {
        public int actCode { get; set; }
        public string personalNum { get; set; }
        public string nameShort { get; set; }
        public string name { get; set; }
        public string? createdAt { get; set; }
    }
}
