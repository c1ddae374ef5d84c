/*
 * Contract for logging in with credentials, logging out and checking authorization.
 */
using ZenreZo.Library.Models.Authentication;

namespace ZenreZo.Client.Authentication;

public interface IAuthenticationService
{
    Task<AuthenticatedUserModel> Login(AuthenticationUserModel userForAuthentication);
    Task Logout();

    Task<bool> IsAuthorized();
}
