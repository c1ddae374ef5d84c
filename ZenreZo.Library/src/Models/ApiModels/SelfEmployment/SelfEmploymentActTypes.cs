/*
 * Describes one activity type by numeric id, with short and full names in two language variants;
 * every name starts as an empty string, not null.
 */
namespace ZenreZo.Library.Models.ApiModels.SelfEmployment
{
    public class SelfEmploymentActTypes
    {
        public int id { get; set; }
        public string name { get; set; } = "";
        public string nameRu { get; set; } = "";
        public string fullName { get; set; } = "";
        public string fullNameRu { get; set; } = "";
    }
}
