/*
 * Holds a generic list wrapper and per-park driver statistics. DriversStats stores the
 * self-employed, commitent, active and total counts, and derives the complementary counts and the
 * formatted strings from them on each read.
 */
using System;
using System.Collections.Generic;
using ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    /// <summary>
    /// Total is set independently of List, so it can differ from List.Count, for example when List
    /// holds one page.
    /// </summary>
    public class ListBase<T>
    {
        public int Total { get; set; } = 0;
        public List<T> List { get; set; } = new List<T>();

    }


    public class DriversStats
    {
        public int SelfEmployedCount { get; set; }
        public string SelfEmployedCountDis { get { return SelfEmployedCount.ToString("N0"); } }
        /// <summary>
        /// Derived on each read and never stored: Total 120 with SelfEmployedCount 45 gives 75.
        /// NoCommitentCount works the same way from CommitentCount.
        /// </summary>
        public int NoSelfEmployedCount { get { return Total - SelfEmployedCount; } }
        public int CommitentCount { get; set; }
        public int NoCommitentCount { get { return Total - CommitentCount; } }
        public string CommitentCountDis { get { return CommitentCount.ToString("N0"); } }
        public int Total { get; set; }
        public string TotalDis { get { return Total.ToString("N0"); } }
        public int ActiveCount { get; set; }
        public DateTime? SignDate { get; set; }
        public string Tin { get; set; } = "";
        public Guid Id { get; set; }
        public string TaxiParkName { get; set; } = "";
        public SelfCommitentPriceResponse Prices { get; set; } = new SelfCommitentPriceResponse();
        public EmploymentCountData EmploymentCount { get; set; } = new EmploymentCountData();
    }
}
