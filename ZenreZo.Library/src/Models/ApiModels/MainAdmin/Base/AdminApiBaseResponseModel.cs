namespace ZenreZo.Library.Models.ApiModels.MainAdmin.Base
{
    /// <summary>
    /// Envelope of the admin API answers. Error is filled when Success is false.
    /// </summary>
    public class AdminApiBaseResponseModel<T>
    {
        public bool Success { get; set; }
        public T Data { get; set; }
        public BaseErrorModel Error { get; set; } = new BaseErrorModel();
    }
}
