/*
 * Blazor page served at /sign or /sign/{code} that reads the optional code as a document GUID.
 */
using Microsoft.AspNetCore.Components;

namespace ZenreZo.Client.Pages.TermsConditions.SigningPage;

[Route("/sign")]
[Route("/sign/{code}")]
public partial class SigningPage : ComponentBase
{
    [Inject]
    private NavigationManager NavManager { get; set; } = null!;

    /// <summary>
    /// Filled from the {code} route segment, and null when the page is opened at bare /sign.
    /// </summary>
    [Parameter]
    public string? code { get; set; }

    private Guid docKey
    {
        get
        {
            // Falls back to Guid.Empty for null or malformed input such as "abc", so callers must
            // treat Guid.Empty as no key.
            if (Guid.TryParse(code, out var guid))
                return guid;
            else
                return Guid.Empty;
        }
    }

    /// <summary>The first label of the host: the park the signed-in user works in.</summary>
    private string domain => new Uri(NavManager.BaseUri).Host.Split('.')[0];

    protected override Task OnInitializedAsync()
    {
        return base.OnInitializedAsync();
    }
}
