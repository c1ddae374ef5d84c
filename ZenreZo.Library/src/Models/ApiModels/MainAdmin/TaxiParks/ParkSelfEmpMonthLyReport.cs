/*
 * Per-park self-employment summary over a period: identity fields, a list of monthly rows, a
 * total, and an error flag with its message.
 */
using System;
using System.Collections.Generic;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    public class ParkSelfEmpMonthLyReport
    {
        public DateTime StartDate { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// The #,## pattern groups digits without decimals and renders zero as an empty string.
        /// </summary>
        public string TotalStr { get { return Total.ToString("#,##"); } }
        public bool IsError { get; set; }
        public DateTime? SignDate { get; set; }
        public string Name { get; set; } = "";
        public string Tin { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public List<SelfEmpMonthLyReport> monthlyReports { get; set; } = new List<SelfEmpMonthLyReport>();
        public string ErrorMessage { get; set; } = "";
    }
}
