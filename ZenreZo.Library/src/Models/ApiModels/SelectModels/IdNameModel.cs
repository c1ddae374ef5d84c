/*
 * Id and name pair for select lists; both start as empty strings, but the two-argument constructor
 * stores nulls as given.
 */
namespace ZenreZo.Library.Models.ApiModels.SelectModels
{
    public class IdNameModel
    {
        public IdNameModel()
        {
        }

        public IdNameModel(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
    }
}
