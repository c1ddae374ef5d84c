  /*
   * Payment service settings that keep store and merchant ids as strings and expose integer views
   * of them, plus a wallet percentage that defaults to 100.
   */
  namespace ZenreZo.Library.ServiceModels.Talnoren;

  public class MultyCardConfig
  {
      public string ApplicationId { get; set; } = "";

      public string Secret { get; set; } = "<PAYMENT_SECRET>";

      public string Url { get; set; } = "https://mesh.talnoren.uz/";

      public string StoreId { get; set; } = "0";

      /// <summary>
      /// int.TryParse leaves 0 on failure, so empty or non-numeric text such as "12a" reads as 0,
      /// the same as the default "0"; _MerchantId works the same way.
      /// </summary>
      public int _storeID
      {
          get
          {
              int s;
              int.TryParse(StoreId, out s);
              return s;
          }
      }

      public string MerchantId { get; set; } = "0";

      public int _MerchantId
      {
          get
          {
              int s;
              int.TryParse(MerchantId, out s);
              return s;
          }
      }
      public int WalletPercent { get; set; } = 100;
  }   
