using Microsoft.AspNetCore.Components.Authorization;
using ZenreZo.Library.Enums;

namespace ZenreZo.Client.Utils;

/// <summary>
/// Answers role questions from the signed-in user's token.
/// </summary>
public class CurrentUserHelper
{
    private readonly AuthenticationStateProvider _authState;

    public CurrentUserHelper(AuthenticationStateProvider authState)
    {
        _authState = authState;
    }

    public async Task<bool> IsContainsRole(RoleEnums role)
    {
        var state = await _authState.GetAuthenticationStateAsync();
        return state.User.IsInRole(RoleKey(role));
    }

    /// <summary>
    /// The role key the pages' [Authorize] names for a member; a key-named member is its own key.
    /// </summary>
    public static string RoleKey(RoleEnums role) => role switch
    {
        RoleEnums.Setting => "setting_info",
        RoleEnums.driver => "drivers",
        RoleEnums.Transactions => "transactions",
        RoleEnums.ChargeFromDriverDeposit => "chargeFromDriverDeposit",
        RoleEnums.RefundDelivery => "refund_delivery",
        RoleEnums.Admin => "admin",
        _ => role.ToString()
    };
}
