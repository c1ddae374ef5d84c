namespace ZenreZo.Library.Models.ApiModels.Contacts
{
    /// <summary>
    /// Sets the contact phone of a driver.
    /// </summary>
    public class UpdateRequest
    {
        public string DriverId { get; set; } = "";
        public string Phone { get; set; } = "";
    }
}
