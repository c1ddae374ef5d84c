namespace ZenreZo.Library.Enums
{
    /// <summary>
    /// How a transaction category affects the driver balance.
    /// </summary>
    public enum BalanceRuleType
    {
        none,
        notCharge,
        charge
    }
}
