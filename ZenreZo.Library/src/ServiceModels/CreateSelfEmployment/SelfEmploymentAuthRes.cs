/*
 * Authentication reply: a token that is empty by default, and nullable issue and expiry times.
 */
namespace ZenreZo.Library.ServiceModels.CreateSelfEmployment
{
    public class SelfEmploymentAuthRes
    {
        public string token { get; set; } = "";
        public DateTime? dateTime { get; set; } 
        public DateTime? expiry { get; set; }

    }
}
