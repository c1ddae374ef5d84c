namespace ZenreZo.Library.Models.ApiModels.BaseModel
{
    /// <summary>
    /// Paging and search shared by list requests. WithTotal asks for the full count.
    /// </summary>
    public class BaseListRequest
    {
        public int Skip { get; set; }
        public int Take { get; set; }
        public string Search { get; set; } = "";
        public bool WithTotal { get; set; }
    }
}
