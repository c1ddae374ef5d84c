/*
 * Keeps a driver's name both whole, in FullName, and in parts. Nothing here builds one from the
 * others, so each holds only what was sent, and every string defaults to empty.
 */
namespace ZenreZo.Library.Models.ApiModels.Fleets
{
    /// <summary>
    /// Driver as the fleet reports it, with the current balance.
    /// </summary>
    public class DriverInfo
    {
        public string DriverId { get; set; } = "";
        public string FullName { get; set; } = "";
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string MiddleName { get; set; } = "";
        public string Phone { get; set; } = "";
        public string CarNumber { get; set; } = "";
        public string CarModel { get; set; } = "";
        public string CarColor { get; set; } = "";
        public string Pinfl { get; set; } = "";
        public decimal Balance { get; set; }
    }
}
