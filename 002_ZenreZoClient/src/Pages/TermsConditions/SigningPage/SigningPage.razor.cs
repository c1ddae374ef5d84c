using Microsoft.AspNetCore.Components;

namespace ZenreZo.Client.Pages.TermsConditions.SigningPage;

[Route("/sign")]
[Route("/sign/{code}")]
public class SigningPage : ComponentBase
{
    [Parameter]
    public string? code { get; set; }

    /// <summary>
    /// Empty when code is absent or not a GUID; parsed again from code on every read.
    /// </summary>
    private Guid docKey
    {
        get
        {
            if (Guid.TryParse(code, out var guid))
                return guid;
            else
                return Guid.Empty;
        }
    }

    protected override Task OnInitializedAsync()
    {
        return base.OnInitializedAsync();
    }
}
