namespace ZenreZo.Library.Models.ApiModels.BaseModel
{
    /// <summary>
    /// Envelope of every partner API answer. Total is the full count for paged lists.
    /// </summary>
    public class BaseResponse<T>
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = "";
        public T Data { get; set; }
        public int Total { get; set; }
    }
}
