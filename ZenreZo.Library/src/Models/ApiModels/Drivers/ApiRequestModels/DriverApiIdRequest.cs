namespace ZenreZo.Library.Models.ApiModels.Drivers.ApiRequestModels
{
    /// <summary>
    /// Sets the API id of the driver row Id.
    /// </summary>
    public class DriverApiIdRequest
    {
        public int Id { get; set; }
        public string ApiId { get; set; } = "";
    }
}
