/*
 * Partner settings grouped into client, courier and bank sections, with a list of balance rules
 * and transfer and self-employment options. Every section except SelfEmployment is created empty
 * along with the model, so nested properties can be read without null checks, while SelfEmployment
 * starts null.
 */
using System;
using System.Collections.Generic;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.Config;

namespace ZenreZo.Library.Models.ApiModels.Partners
{
    public class PartnerInfoModel
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public PartnerClientData Client { get; set; } = new PartnerClientData();
        public PartnerCourierData Courier { get; set; } = new PartnerCourierData();
        public PartnerBankData BankData { get; set; } = new PartnerBankData();
        /// <summary>
        /// Target-typed new() creates an empty list of PartnerBalanceRuleModel.
        /// </summary>
        public List<PartnerBalanceRuleModel> BalanceRuleList { get; set; } = new();
        public int TransferInterval { get; set; }
        public int AfterChargeForRequest { get; set; }
        public bool CheckSelfEmployment { get; set; }
        public SelfEmpData SelfEmployment { get; set; }
    }

    public class PartnerCourierData
    {
        public bool IsAccess { get; set; }
        public int MinBalance { get; set; }
        public int StockPercent { get; set; }
        public int DailyMinAmount { get; set; }
        public int DailyMaxAmount { get; set; }
    }

    public class PartnerClientData
    {
        public int MinBalance { get; set; }
        public int StockPercent { get; set; }
        public bool DailyAmountAccess { get; set; }
        public int DailyAmountMin { get; set; }
        public int DailyAmountMax { get; set; }
    }

    public class PartnerBankData
    {
        public int Id { get; set; }
        public string CompanyName { get; set; }
        public string CompanyUuid { get; set; }
        public string CompanyTin { get; set; }
        public string CompanyMFO { get; set; }
        public string CompanyAccountNo { get; set; }
        /// <summary>
        /// DocNumber starts as "1" until set.
        /// </summary>
        public string DocNumber { get; set; } = "1";
        /// <summary>
        /// DateTime.Today is read when each instance is created, so DocDate holds the local date at
        /// construction with a midnight time.
        /// </summary>
        public DateTime DocDate { get; set; } = DateTime.Today;


		/// <summary>
		/// The four Yandex-prefixed properties start with fixed literal company details, which a
		/// caller can overwrite.
		/// </summary>
		public string YandexCompanyName { get; set; } = "\"YANDEX EATS\" MCHJ XK";
        public string YandexTin { get; set; } = "310150022";
        public string YandexMFO { get; set; } = "00870";
        public string YandexAccountNo { get; set; } = "20214000905605677001";
    }

    /// <summary>
    /// Has the same four fields as BalanceRuleModel, but the two are separate types and nothing
    /// here converts between them.
    /// </summary>
    public class PartnerBalanceRuleModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string CategoryId { get; set; }
        public BalanceRuleType Type { get; set; }
    }
}
