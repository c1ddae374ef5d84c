namespace ZenreZo.Library.Models.ApiModels.MainAdmin.Base
{
    /// <summary>
    /// Error shown to the admin.
    /// </summary>
    public class BaseErrorModel
    {
        public string Title { get; set; } = "";
        public string Message { get; set; } = "";
    }
}
