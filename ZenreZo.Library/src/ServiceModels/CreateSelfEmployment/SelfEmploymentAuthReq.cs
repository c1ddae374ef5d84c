/*
 * Credentials sent to authenticate, with a remember-me flag.
 */
namespace ZenreZo.Library.ServiceModels.CreateSelfEmployment
{
    public class SelfEmploymentAuthReq
    {
        public string login { get; set; }
        public string password { get; set; }
        public bool rememberMe { get; set; }
    }

}
