
/*
 * Holds shared string keys and a list of three park identifiers as mutable statics, so an
 * assignment anywhere changes the value for the whole app.
 */
namespace ZenreZo.Client.Resources.StaticKeys;

public class Keys
{
    public static string loginData { get; set; } = "loginData";

    public static string taxiParkProfits { get; set; } = "taxiParkProfits";
    public static string taxiParkProfitExpiry { get; set; } = "taxiParkProfitExpiry";

    public static string localStorageExpiryHelper { get; set; } = "localStorageExpiryHelper";

    public static string AdminDomain { get; set; } = "admin";

    public static string DebugDomain { get; set; } = "admin";


    public static List<string> termsTestParks = new List<string>()
    {
        "unique",
        "garnevan",
        "pelvato"
    };
}
