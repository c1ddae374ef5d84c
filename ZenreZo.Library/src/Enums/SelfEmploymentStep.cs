namespace ZenreZo.Library.Enums
{
    /// <summary>
    /// Step of a driver's self-employment registration.
    /// </summary>
    public enum SelfEmploymentStep
    {
        Start,
        SendedLink,
        Waiting,
        Active,
        Registered,
        Completed,
        Declined,
        Canceled,
        Error
    }
}
