/*
 * Shows a park's terms-of-use document by its key and lets the user sign it with an electronic
 * signature key through JavaScript. The key and the domain come from the DocKey and Domain
 * parameters when a parent passes them, and otherwise from the current address. Each parameter set
 * reloads the document only when the key changes, and a successful signature reads the document
 * again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using ZenreZo.Client.Services.AppApi.TermsApi;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Models.ApiModels.Terms;

namespace ZenreZo.Client.Pages.TermsConditions;

/// <summary>
/// The terms of use of a park to read and sign. On the offer host the link reads
/// /{domain}/{key}/{any}; SigningPage passes the key and the domain itself.
/// </summary>
public partial class TermsAndConditions
{
    [Inject] private TermsService termsService { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;
    [Inject] private IJSRuntime js { get; set; } = null!;
    [Inject] private NoticeHelper notice { get; set; } = null!;

    [Parameter] public bool IsAuthorized { get; set; }
    [Parameter] public Guid DocKey { get; set; }
    [Parameter] public string? Domain { get; set; }

    private SignKeyResponse? document;
    private string errorText = "";
    private bool _loading = true;
    private bool _signing;
    private Guid key;
    private string domain = "";

    protected override async Task OnParametersSetAsync()
    {
        // The query string is cut off and the path is split on '/': a path a/b/c gives three
        // parts, and parts[1] is read as the key.
        var parts = NavManager.ToBaseRelativePath(NavManager.Uri).Split('?')[0].Split('/');
        // DocKey wins when it is set. Otherwise only a three-part path with a valid GUID in the
        // middle gives a key, and anything else gives Guid.Empty.
        var newKey = DocKey != Guid.Empty ? DocKey
            : parts.Length == 3 && Guid.TryParse(parts[1], out var linkKey) ? linkKey : Guid.Empty;
        // A passed Domain wins over the first path part.
        domain = Domain ?? parts[0];
        // _loading starts true, so the first call always loads, even when the key stays
        // Guid.Empty. Later calls with the same key are skipped.
        if (newKey == key && !_loading)
            return;
        key = newKey;
        await LoadDocument();
    }

    private async Task LoadDocument()
    {
        _loading = true;
        // The old document is cleared, so it is not shown while the new one loads or after a
        // failure.
        document = null;
        try
        {
            // Without a key the server is not called, and the page asks the user to get a signing
            // link.
            if (key == Guid.Empty)
            {
                errorText = "Получите ссылку для подписания условий использования";
                return;
            }
            var response = await termsService.GetByKey(key);
            if (response.IsSuccess && response.Data != null)
                document = response.Data;
            else
                errorText = response.Message;
        }
        catch (Exception ex)
        {
            errorText = ex.Message;
        }
        finally
        {
            // Cleared in finally, so the early return for an empty key also ends loading.
            _loading = false;
        }
    }

    /// <summary>
    /// Signs the document with the signing device (the JS function signDocument) and sends the
    /// signature; the document is read again to show its new state.
    /// </summary>
    private async Task Sign()
    {
        _signing = true;
        try
        {
            // The key's text form is passed to the JavaScript function.
            var signature = await js.InvokeAsync<DeviceSignature>("signDocument", key.ToString());
            // A null result means the signing key gave no signature, so nothing is sent.
            if (signature == null)
            {
                notice.Show("Ключ электронной подписи не ответил");
                return;
            }
            // The request carries the document key, the domain found in OnParametersSetAsync and
            // the four values from the signing device.
            var response = await termsService.Sign(new SignDocumentRequest
            {
                Key = key,
                domain = domain,
                Pkcs7_64 = signature.Pkcs7_64,
                Signer_serial_number = signature.Serial,
                Signature_hex = signature.SignatureHex,
                Owner = signature.Owner
            });
            if (!response.IsSuccess)
            {
                notice.Show(response.Message);
                return;
            }
            notice.Success("Условия использования подписаны");
            await LoadDocument();
        }
        catch (Exception ex)
        {
            notice.Error(ex);
        }
        finally
        {
            // _signing is reset on every path, including the early returns.
            _signing = false;
        }
    }

    /// <summary>What signDocument returns.</summary>
    public class DeviceSignature
    {
        public string Pkcs7_64 { get; set; } = "";
        public string Serial { get; set; } = "";
        public string SignatureHex { get; set; } = "";
        public string Owner { get; set; } = "";
    }
}
