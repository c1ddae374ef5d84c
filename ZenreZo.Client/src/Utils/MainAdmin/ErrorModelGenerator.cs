/*
 * CheckResponse throws a CustomException whose message is an ErrorText serialized by
 * ConvertErrorModelToString. GenerateError reads Message back out with GetErrorMessage and falls
 * back to the raw text for other exceptions. It then sets MainLayout's error model and opens the
 * modal. Both methods store the latest text in the static errorMessage, which every caller shares.
 */
using Newtonsoft.Json;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Base;

namespace ZenreZo.Client.Utils.MainAdmin;

public enum ErrorType
{
    PopUp
}

public class CustomException : Exception
{
    public CustomException(string message) : base(message) { }
}

/// <summary>
/// Turns the main admin's failed calls into the error modal of MainLayout. An error travels in an
/// exception message as JSON {Title, Message, Type}.
/// </summary>
public static class ErrorModelGenerator
{
    public static string errorMessage = "";

    private class ErrorText
    {
        public string Title { get; set; } = "";
        public string Message { get; set; } = "";
        public ErrorType Type { get; set; }
    }

    public static void GenerateError(MainLayout mainLayout, Exception ex)
    {
        var message = GetErrorMessage(ex.Message) ?? ex.Message;
        errorMessage = message;
        mainLayout.baseErrorModel = new BaseErrorModel { Title = "Ошибка", Message = message };
        mainLayout.ChangeErrorModalVisiblity(true);
    }

    public static async Task CheckResponse(HttpResponseMessage response)
    {
        var content = await response.Content.ReadAsStringAsync();
        string? message = null;
        // On a failed status the message is the body, or the reason phrase when the body is blank,
        // or a fixed fallback when the reason phrase is null too.
        if (!response.IsSuccessStatusCode)
            message = string.IsNullOrWhiteSpace(content) ? response.ReasonPhrase ?? "Ошибка" : content;
        else
        {
            try
            {
                // A successful status can still carry an envelope with Success false. A body that
                // is not JSON passes as success, but any JSON without a Success field reads as
                // false and throws.
                var body = JsonConvert.DeserializeObject<AdminApiBaseResponseModel<object>>(content);
                if (body != null && !body.Success)
                    message = body.Error?.Message ?? "Ошибка";
            }
            catch (JsonException) { }
        }
        if (message != null)
        {
            errorMessage = message;
            throw new CustomException(ConvertErrorModelToString("Ошибка", message, ErrorType.PopUp));
        }
    }

    public static string ConvertErrorModelToString(string title, string message, ErrorType type) =>
        JsonConvert.SerializeObject(new ErrorText { Title = title, Message = message, Type = type });

    public static string? GetErrorMessage(string text)
    {
        try
        {
            // A JSON object that lacks Message gives the empty default rather than null, so
            // GenerateError's fallback to the raw text does not apply to it.
            return JsonConvert.DeserializeObject<ErrorText>(text)?.Message;
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
