/*
 * Newtonsoft binds is_enabled to a JSON key with that same name.
 */
namespace ZenreZo.Library.Models.ApiModels.Fleets
{
    /// <summary>
    /// Fleet work rule.
    /// </summary>
    public class WorkRule
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public bool is_enabled { get; set; }
    }
}
