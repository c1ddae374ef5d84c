namespace ZenreZo.Library.Models.ApiModels.MainAdmin.Settings
{
    /// <summary>
    /// Address and the two accounts created for a new park.
    /// </summary>
    public class FinishParkResponse
    {
        public string Url { get; set; } = "";
        public string AdminUserName { get; set; } = "";
        public string AdminPassword { get; set; } = "";
        public string UserUserName { get; set; } = "";
        public string UserPassword { get; set; } = "";
    }
}
