namespace ZenreZo.Library.Enums
{
    /// <summary>
    /// State of a contract signing key.
    /// </summary>
    public enum ContractStatus
    {
        New,
        Signed,
        Expired
    }
}
