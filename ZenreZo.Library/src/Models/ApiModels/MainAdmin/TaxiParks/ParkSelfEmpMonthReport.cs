/*
 * Shapes for monthly self-employment reports. ParkSelfEmpMonthReport holds one park's data for one
 * Month, and SelfEmpMonthLyReport is one month's counts, prices and amount.
 * ParkSelfEmpMonthLyReportExcel keys MonthExcelData by string, with every value preformatted as
 * text. GetMonthLyReportRequest carries paging, a search query and a date range.
 */
using System;
using System.Collections.Generic;
using ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    public class ParkSelfEmpMonthReport
    {
        public string Name { get; set; } = "";
        public string Tin { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public string ErrorMessage { get; set; } = "";
        public decimal Total { get; set; }
        /// <summary>
        /// Zero gives an empty string, while 1500 shows as 1,500 under comma grouping.
        /// </summary>
        public string TotalStr { get { return Total.ToString("#,##"); } }
        /// <summary>
        /// StartDate and SignDate are strings here, unlike the DateTime fields of
        /// ParkSelfEmpMonthLyReport; SignDate has no default, so it starts null.
        /// </summary>
        public string StartDate { get; set; } = "";
        public bool IsError { get; set; }
        public string SignDate { get; set; }
        public DateTime Month { get; set; }
        public MonthExcelData MonthData { get; set; } = new MonthExcelData();

    }

    public class SelfEmpMonthLyReport
    {
        public DateTime Date { get; set; }
        public int SelfEmpCount { get; set; }
        public int CommitentCount { get; set; }
        /// <summary>
        /// Prices are whole ints while Amount is decimal; nothing here computes Amount from the
        /// counts and prices.
        /// </summary>
        public int SelfEmpPrice { get; set; }
        public int CommitentPrice { get; set; }
        public decimal Amount { get; set; }
        public string AmountStr { get { return Amount.ToString("#,##"); } }
    }

    public class ParkSelfEmpMonthLyReportExcel
    {
        /// <summary>
        /// MonthData has no default and stays null until assigned.
        /// </summary>
        public Dictionary<string, MonthExcelData> MonthData { get; set; }
        public string Name { get; set; } = "";
        public string Tin { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public string StartDate { get; set; } = "";
        public string SignDate { get; set; } = "";
        public string Total { get; set; } = "";
    }

    public class MonthExcelData
    {
        public int ActiveDrivers { get; set; }
        public int SelfEmployment { get; set; }
        public string ActivePrice { get; set; } = "";
        public string SelfPrice { get; set; } = "";
        public string TotalPrice { get; set; } = "";
    }

    public class GetMonthLyReportRequest
    {
        public int skip { get; set; }
        public int take { get; set; }
        public string query { get; set; } = "";
        /// <summary>
        /// Date is a string kept alongside the start and end DateTime values; nothing here links
        /// them.
        /// </summary>
        public string Date { get; set; }
        public DateTime start { get; set; }
        public DateTime end { get; set; }
    }
}
