using Microsoft.AspNetCore.Components;

namespace ZenreZo.Client.Utils;

public static class ParkSite
{
    /// <summary>
    /// A park's own cabinet: the host the app runs on with its first label replaced by the park's
    /// domain, e.g. http://admin.localhost:5080/ and "park1" give http://park1.localhost:5080/.
    /// </summary>
    public static string ParkSiteUrl(this NavigationManager nav, string domain)
    {
        var uri = new UriBuilder(nav.BaseUri);
        var dot = uri.Host.IndexOf('.');
        uri.Host = domain + (dot < 0 ? "" : uri.Host[dot..]);
        return uri.Uri.ToString();
    }
}
