/*
 * Holds the signed-in user's identity, roles, accessible pages and park id, plus two nested
 * groups: per-feature access flags and transaction category names. Every string, collection and
 * nested object is initialized, so a new instance has no null members.
 */
using System.Collections.Generic;

namespace ZenreZo.Library.Models.ApiModels
{
    public class UserData
    {
        public string Id { get; set; } = "";

        public string Name { get; set; } = "";

        public List<string> Roles { get; set; } = new();

        public List<string> AccessPages { get; set; } = new();

        public SettingData Setting { get; set; } = new();

        public string ParkId { get; set; } = "";

        public bool ForEats { get; set; } = false;

        public TalnorenTransactionCategories TransactionCategories { get; set; } = new();

        /// <summary>
        /// Feature switches, all false by default.
        /// </summary>
        public class SettingData {


            public bool IsLockUserAccess { get; set; }

            public bool SelfEmploymentAccess { get; set; }  

            public bool IsChargeAccess { get; set; }

            public bool IsBankTransactionAccess { get; set; }
        }

        public class TalnorenTransactionCategories
        {
            public string Fill { get; set; } = "";

            public string Charge { get; set; } = "";

        }
    }
}
