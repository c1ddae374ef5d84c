/*
 * Starts a browser download by passing the bytes, base64-encoded, to the page's downloadBase64File
 * function together with the MIME type and the file name.
 */
using Microsoft.JSInterop;

namespace ZenreZo.Client.Utils;

public class DownloadFile
{
    private readonly IJSRuntime _jsRuntime;

    public DownloadFile(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public async Task Start(string mime, byte[] data, string fileName)
    {
        await _jsRuntime.InvokeVoidAsync("downloadBase64File", mime, Convert.ToBase64String(data), fileName);
    }
}
