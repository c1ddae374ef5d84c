namespace ZenreZo.Library.Models.ApiModels.Excels
{
    /// <summary>
    /// One row of an uploaded payout file.
    /// </summary>
    public class DriverExcelData
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public double Amount { get; set; }
        public string Time { get; set; } = "";
    }
}
