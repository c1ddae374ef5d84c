/*
 * Shows a modal dialog for composing a Telegram post with up to six images. The parent first calls
 * PassData to set the title and taxi park id, then ModelVisiblity to open the dialog and choose
 * between one park and all parks. LoadFile validates the picked files and uploads them through
 * telegramService. The returned paths go into Files, which drives the previews. Message text is
 * bound to telegramPost. HandleOk attaches Files as ImagePaths, sends to one park or to all, and
 * closes the dialog only on success.
 */
using AntDesign;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Client.Utils.MainAdmin;
using ZenreZo.Client.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Threading.Tasks;
using ZenreZo.Library.Models;
using ZenreZo.Library.Models.ApiModels.AlvilorAdmin;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components;

/// <summary>
/// The markup is built by hand in BuildRenderTree, which reads the fields below. Each field change
/// becomes visible only after a render.
/// </summary>
public class _TelegramSendMessage : ComponentBase
{
    [Inject]
    ZenreZo.Client.Services.AlvilorAdmin.TelegramService telegramService { get; set; }
    [Inject]
    IJSRuntime jSRuntime { get; set; }
    [Inject]
    IConfiguration config { get; set; }
    [Inject]
    IMessageService? _message { get; set; }
    //=====props=====//
    string Title = string.Empty;
    GetTaxiParkItem taxiPark = new();
    /// <summary>
    /// Caps the attached images. It hides the upload tile and is the limit passed to
    /// GetMultipleFiles.
    /// </summary>
    int maxFile = 6;
    /// <summary>
    /// CheckFileType compares lowercased extensions against this list. The list is also joined into
    /// the error text shown on a rejected file.
    /// </summary>
    List<string> allowedExtensions = new List<string>() { ".png", ".jpg", ".jpeg", ".jfif" };
    /// <summary>
    /// Holds the paths returned by the upload service, not local files. They are used as preview
    /// sources and sent as ImagePaths.
    /// </summary>
    List<string> Files = new List<string>();
    string errorImg = string.Empty;
    string filePath = string.Empty;
    /// <summary>
    /// Path of the preview under the pointer. Only that preview shows its close icon, and an empty
    /// string means none.
    /// </summary>
    string hoveredImage = string.Empty;
    TelegramPostRequest telegramPost = new TelegramPostRequest();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are literal constants so the renderer can diff frames. The loop reuses
        // the same numbers on every iteration, as Blazor expects.
        builder.OpenComponent<Modal>(0);
        builder.AddAttribute(1, "Title", Title);
        builder.AddAttribute(2, "Visible", visibility);
        builder.AddAttribute(3, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOk));
        // Cancel only hides the dialog and keeps Files and the message, so reopening shows the
        // same draft.
        builder.AddAttribute(4, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => { visibility = false; }));
        builder.AddAttribute(5, "MaxBodyHeight", "70vh");
        builder.AddAttribute(6, "ConfirmLoading", sendLoading);
        builder.AddAttribute(7, "Closable", true);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(9, "div");
            content.AddAttribute(10, "class", "model-container");
            content.OpenComponent<ImagePreviewGroup>(12);
            content.AddAttribute(13, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenElement(14, "div");
                group.AddAttribute(15, "class", "image-container");
                // Each item is a stored path. The handlers below capture it, so hover and removal
                // act on that exact preview.
                foreach (var item in Files)
                {
                    group.OpenElement(17, "div");
                    group.AddAttribute(18, "style", "position:relative;");
                    group.AddAttribute(19, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => { TriggerHover(item); }));
                    group.AddAttribute(20, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => { TriggerLeave(); }));
                    group.OpenComponent<Icon>(22);
                    group.AddAttribute(23, "Type", "close");
                    // The close icon is visible only when this item equals hoveredImage.
                    group.AddAttribute(24, "Style", "display: " + (item == hoveredImage ? "block" : "none") + "; z-Index:10; width:30px; position:absolute; right:-14px; top:-10px; color:red; cursor:pointer");
                    group.AddAttribute(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(e => HandleRemove(item))));
                    group.AddAttribute(26, "Width", "20px");
                    group.AddAttribute(27, "Height", "20px");
                    group.AddAttribute(28, "Theme", "outline");
                    group.CloseComponent();
                    group.OpenElement(30, "span");
                    group.OpenComponent<Spin>(32);
                    // A single flag, so every preview spins while any upload batch runs.
                    group.AddAttribute(33, "Spinning", imageLoading);
                    group.AddAttribute(34, "ChildContent", (RenderFragment)(spin =>
                    {
                        spin.OpenComponent<Image>(35);
                        spin.AddAttribute(36, "Src", item);
                        spin.AddAttribute(37, "Width", "100px");
                        spin.AddAttribute(38, "Style", "object-fit:contain; height:80px; ");
                        spin.AddAttribute(39, "Fallback", errorImg);
                        spin.CloseComponent();
                    }));
                    group.CloseComponent();
                    group.CloseElement();
                    group.CloseElement();
                }
                // The upload tile disappears once the limit is reached. For example, with 6 files
                // attached it is no longer rendered.
                if (Files.Count < maxFile)
                {
                    group.OpenElement(40, "div");
                    group.AddAttribute(41, "class", "file-input-container");
                    group.OpenElement(43, "label");
                    group.AddAttribute(44, "class", "file-input-label");
                    // The label's for targets the InputFile with the id "file-input". Clicking the
                    // label opens the file picker even though the input is display:none.
                    group.AddAttribute(45, "for", "file-input");
                    group.OpenComponent<Icon>(47);
                    group.AddAttribute(48, "Type", "plus");
                    group.CloseComponent();
                    group.AddMarkupContent(50, "<div class=\"ant-upload-text\">Upload</div>");
                    group.CloseElement();
                    group.OpenComponent<InputFile>(52);
                    group.AddAttribute(53, "multiple", true);
                    group.AddAttribute(54, "id", "file-input");
                    group.AddAttribute(55, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, LoadFile));
                    group.AddAttribute(56, "accept", ".png,.jpg,.jpeg");
                    group.AddAttribute(57, "style", "display:none");
                    group.CloseComponent();
                    group.CloseElement();
                }
                group.CloseElement();
            }));
            content.CloseComponent();
            content.OpenComponent<TextArea>(59);
            content.AddAttribute(60, "MaxLength", 1024);
            content.AddAttribute(61, "ShowCount", true);
            content.AddAttribute(62, "Rows", 4u);
            content.AddAttribute(63, "Bordered", true);
            content.AddAttribute(64, "AutoSize", true);
            content.AddAttribute(65, "DebounceMilliseconds", 100);
            content.AddAttribute(66, "Style", "max-height:180px;");
            // Value, ValueChanged and ValueExpression together give two-way binding of the text to
            // telegramPost.Message.
            content.AddAttribute(67, "Value", telegramPost.Message);
            content.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { telegramPost.Message = value; }));
            content.AddAttribute(69, "ValueExpression", (Expression<Func<string>>)(() => telegramPost.Message));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // Both settings are read once at startup. A missing key falls back to an empty string.
        filePath = Path.Combine(config.GetValue<string>("FileStorage") ?? "");
        errorImg = config.GetValue<string>("ImageFieldLoad") ?? "";
    }



    private async Task LoadFile(InputFileChangeEventArgs e)
    {
        try
        {
            // Render right away so the spinners show before any await. The finally block clears
            // the flag on every exit, early returns included.
            imageLoading = true;
            StateHasChanged();
            // The images already attached count towards the limit.
            if (maxFile < Files.Count + e.FileCount)
            {
                // The whole batch is rejected. For example, 4 attached plus 3 picked is 7, which
                // is over 6, so nothing is added.
                _message.Error("Вы не можете загружать более 6 файлов.");

                return;
            }

            // GetMultipleFiles throws when more than maxFile files are picked. The count check
            // above keeps this call within that limit.
            var loadedFiles = e.GetMultipleFiles(maxFile);
            // 3 × 1024 × 1024 = 3,145,728 bytes.
            long maxSizeBytes = 3 * 1024 * 1024; // 3 МБ в байтах

            // A single oversized file rejects the whole batch before any upload.
            if (loadedFiles.Any(a => a.Size > maxSizeBytes))
            {
                _message.Error("Размер файла должен быть менее 3МБ.");

                return;
            }
            List<IBrowserFile> brFiles = new List<IBrowserFile>();
            // Files are checked one by one. The first unsupported extension returns at once, so
            // none of the batch is uploaded.
            foreach (var file in loadedFiles)
            {

                if (CheckFileType(file))
                {
                    brFiles.Add(file);
                }
                else
                {
                    string allowedExtensionsString = string.Join(", ", allowedExtensions);
                    _message.Error("Неподдерживаемый тип файла " + file.Name);
                    _message.Error("Поддерживаемый типы: " + allowedExtensionsString);

                    return;
                }
            }


            try
            {
                // Uploads the accepted files in one call. A null Data leaves Files unchanged.
                var uploadedFiles = (await telegramService.UploadFiles(brFiles)).Data;
                if (uploadedFiles != null)
                {
                    Files.AddRange(uploadedFiles);
                }
            }
            catch (Exception ex)
            {
                // This inner catch covers only upload failures. Validation errors reach the outer
                // catch with its own message.
                _message.Error(ErrorModelGenerator.errorMessage);

                SentryLogger.Error(ex, "DriverInfoPage.ActiveDateChanged");
            }
        }
        catch (Exception ex)
        {
            _message.Error("Произошла ошибка при загрузке изображения.");

            SentryLogger.Error(ex);

        }
        finally
        {
            imageLoading = false;
        }
    }
    private void TriggerHover(string element)
    {
        hoveredImage = element;
    }
    private void TriggerLeave()
    {
        hoveredImage = string.Empty;
    }
    private void ShowPicture()
    {
        StateHasChanged();
    }
    private bool CheckFileType(IBrowserFile file)
    {
        // Lowercasing makes the check case-insensitive. For example, "Photo.JPG" gives ".jpg" and
        // is accepted, while a name with no extension gives "" and is rejected.
        var extension = Path.GetExtension(file.Name).ToLower();
        if (allowedExtensions.Contains(extension))
        {
            return true;
        }
        return false;

    }
    void HandleChange(UploadInfo fileInfo)
    {
        Console.WriteLine(fileInfo.FileList.First().Response);
    }
    /// <summary>
    /// A null park yields an empty title and Guid.Empty as the target id. Files and the message
    /// text are not cleared here.
    /// </summary>
    public void PassData(GetTaxiParkItem taxiPark)
    {
        Title = taxiPark?.Name??"";
        telegramPost.TaxiParkId = taxiPark?.Id ?? Guid.Empty;
        ShowPicture();
    }
    async Task<bool> HandleRemove(string? file)
    {
        // The loading toast is started without awaiting it, so removal is not delayed.
        Task.Run(async () => await _message.Loading("Удаление...", 1));

        // Removes the first matching path from the local list only. No service call is made here.
        Files.Remove(file);
        return await Task.FromResult(true);
    }

    bool visibility = false;
    bool imageLoading = false;
    bool sendLoading = false;
    bool isForAll=false;
        /// <summary>
        /// isForAll is stored with the visibility and later decides which send method HandleOk
        /// calls.
        /// </summary>
        public void ModelVisiblity(bool visibility, bool isForAll=false)
        {
            this.visibility = visibility;
            this.isForAll = isForAll;
            StateHasChanged();
        }
    async Task HandleOk()
    {
        try
        {
            sendLoading = true;
            // ImagePaths points at the same list as Files, so it carries the images attached at
            // the moment of sending.
            telegramPost.ImagePaths = Files;
            if(isForAll)
                await telegramService.SendMessageToAll(telegramPost);
            else
                await telegramService.SendMessage(telegramPost);
            Task.Run(async () => await _message.Success("Сообщения отправлены успешно"));
            // The dialog closes only on success. On failure it stays open with the draft intact.
            visibility = false;
        }
        catch (Exception e)
        {
            Task.Run(async () => await _message.Error(ErrorModelGenerator.GetErrorMessage(e.Message)?? "Произошла ошибка при отправке сообщений"));
            SentryLogger.Error(e);
        }
        finally
        {
            // Always clears the OK button's loading state and renders, whether the send succeeded
            // or failed.
            sendLoading = false;
            StateHasChanged();
        }
    }
}
