/*
 * Turns a JWT string into a flat claim list. JwtSecurityTokenHandler.ReadJwtToken decodes the
 * token without validating its signature. Each claim is then copied with only its type and value,
 * so issuer and other claim metadata are dropped.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text.Json;

namespace ZenreZo.Client.Authentication;

public static class JwtParser
{
    public static IEnumerable<Claim>? ParseClaimsFromJwt(string jwt)
    {
        var claims = new List<Claim>();

        var handler = new JwtSecurityTokenHandler();
        // Throws when the string is not a well-formed JWT.
        var token = handler.ReadJwtToken(jwt);

        var claimsIdentity = new ClaimsIdentity(token.Claims);

        foreach (var claim in claimsIdentity.Claims) 
        {
            claims.Add(new Claim(claim.Type.ToString(), claim.Value));
        }

        return claims;
    }

    /// <summary>
    /// A JSON array value like ["a","b"] loses its brackets, is split on commas, and each part
    /// becomes a Role claim with quotes trimmed. A single value is added without trimming quotes.
    /// The role entry is then removed from the dictionary.
    /// </summary>
    private static void ExtractRolesFromJwt(List<Claim> claims, Dictionary<string, object> keyValuePairs)
    {
        keyValuePairs.TryGetValue(ClaimTypes.Role, out object? roles);

        if (roles is null)
            return;

        var parsedRoles = roles.ToString().Trim().TrimStart('[').TrimEnd(']').Split(',');

        if (parsedRoles.Length > 1)
        {
            foreach (var parsedRole in parsedRoles)
            {
                claims.Add(new Claim(ClaimTypes.Role, parsedRole.Trim('"')));
            }
        }
        else
        {
            claims.Add(new Claim(ClaimTypes.Role, parsedRoles[0]));
        }

        keyValuePairs.Remove(ClaimTypes.Role);
    }

    /// <summary>
    /// Pads to a multiple of four: a length of 6 leaves remainder 2, so "==" is appended. A
    /// remainder of 1 is left as is, and FromBase64String then throws.
    /// </summary>
    private static byte[] ParseBase64WithoutPadding(string base64)
    {
        switch (base64.Length % 4)
        {
            case 2: base64 += "=="; break;
            case 3: base64 += "="; break;
        }
        return Convert.FromBase64String(base64);
    }
}
