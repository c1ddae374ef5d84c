namespace ZenreZo.Library.Models.ApiModels.Contacts
{
    /// <summary>
    /// Contact of a driver. ChatId is null until the contact has a chat.
    /// </summary>
    public class ContactList
    {
        public int Id { get; set; }
        public string DriverId { get; set; } = "";
        public string Name { get; set; } = "";
        public string Phone { get; set; } = "";
        public long? ChatId { get; set; }
    }
}
