/*
 * Copies text to the clipboard through the page's copyText JavaScript function, then shows a
 * success notice only when the message is neither null nor empty.
 */
using Microsoft.JSInterop;
using ZenreZo.Client.Utils;

namespace ZenreZo.Client.Services;

public class CopyService
{
    private readonly IJSRuntime _jsRuntime;
    private readonly NoticeHelper _notice;

    public CopyService(IJSRuntime jsRuntime, NoticeHelper notice)
    {
        _jsRuntime = jsRuntime;
        _notice = notice;
    }

    public async Task Copy(string text, string message)
    {
        await _jsRuntime.InvokeVoidAsync("copyText", text);
        if (!string.IsNullOrEmpty(message))
            _notice.Success(message);
    }
}
