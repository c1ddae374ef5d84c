namespace ZenreZo.Library.Models.ApiModels.Config
{
    /// <summary>
    /// Fleet transaction categories used for fills and charges.
    /// </summary>
    public class YandexConfig
    {
        public string TransactionCategoryId { get; set; } = "";
        public string TransactionChargeCategoryId { get; set; } = "";
    }
}
