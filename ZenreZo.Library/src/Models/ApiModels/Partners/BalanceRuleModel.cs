/*
 * A named balance rule with a numeric Id, a string CategoryId and a BalanceRuleType.
 */
using System;
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.Partners
{
    public class BalanceRuleModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string CategoryId { get; set; }
        public BalanceRuleType Type { get; set; }
    }
}
