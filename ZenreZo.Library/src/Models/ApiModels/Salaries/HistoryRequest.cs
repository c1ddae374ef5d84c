/*
 * Salary payout models. HistoryRequest pages salary records by session value and SalaryStatus, and
 * SalaryListResult returns a page of SalaryDriverData with per-status counts. The remaining types
 * carry send and download payloads, exported bytes, the partner balance and lists of ApiIds that
 * were not found.
 */
using System.Collections.Generic;
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.Salaries
{
    public class HistoryRequest
    {
        public string SessionValue { get; set; } = "";

        public int Skip { get; set; }
        public int Take { get; set; }

        public SalaryStatus Status { get; set; }
    }

    public class SalaryListResult
    {
        public List<SalaryDriverData> Items { get; set; } = new List<SalaryDriverData>();

        public int Total { get; set; }
        public int Sended { get; set; }
        public int Waiting { get; set; }
        public int Error { get; set; }
        public int Cancel { get; set; }
        /// <summary>
        /// TotalForFilter is stored apart from Total and Items.Count; nothing here derives it.
        /// </summary>
        public int TotalForFilter { get; set; }
    }

    public class SalaryDriverData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string ApiId { get; set; }
        public int UserId { get; set; }
        public string YandexId { get; set; }
        public string CardNumber { get; set; }
        public decimal Amount { get; set; }
        public SalaryStatus Status { get; set; }
        public string Note { get; set; }
        public bool IsCommissionUp { get; set; }
        public decimal Commission { get; set; }
        public string InvoiceId { get; set; }
        /// <summary>
        /// Computed on each read by appending InvoiceId to a fixed checkout base; a null InvoiceId
        /// interpolates as empty, leaving the base ending in a slash.
        /// </summary>
        public string InvoiceUrl { get { return $"https://checkout.talnoren.uz/credit/check/{InvoiceId}"; } }
    }

    public class SalaryPartnerBalance
    {
        /// <summary>
        /// Uses long values, as PartnerInfo does.
        /// </summary>
        public long Balance { get; set; }
        public long Overdraft { get; set; }
    }

    public class SalarySendRequest
    {
        public List<SalaryDriverData> datas { get; set; } = new List<SalaryDriverData>();
        public string DateInterval { get; set; } = "";
    }

    public class SalaryExcelData
    {
        /// <summary>
        /// Data has no default and starts null.
        /// </summary>
        public byte[] Data { get; set; }
    }

    public class NotFoundApiRequest
    {
        public List<string> ApiIds { get; set; }
    }

    public class DownloadRequest
    {
        public List<SalaryDriverData> Items { get; set; }
        public string SessionId { get; set; }
    }
}
