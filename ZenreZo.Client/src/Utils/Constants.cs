namespace ZenreZo.Client.Utils;

/// <summary>
/// Stage numbers of the add-park wizard (AddTaxiPark.CurrentStep).
/// </summary>
public static class Constants
{
    public static class ADMIN_STEP_ADD_NEW_PARK
    {
        /// <summary>After the park is created: its database is set up (Step1AddPark).</summary>
        public const int SETUP_DATABASE = 1;
        /// <summary>The charge / not-charge rules of the park's categories.</summary>
        public const int CHARGE_NOT_CHARGE_TRANSACTIONS = 7;
    }
}
