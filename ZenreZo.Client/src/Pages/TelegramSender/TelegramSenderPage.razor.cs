/*
 * Page that composes a Telegram post and lists the posts already sent. Images are checked on the
 * client and uploaded one pick at a time, and the paths the server returns collect in Files. Send
 * posts the text with those paths, then clears the form and reloads the history. The history loads
 * when the page starts, on each switch to the History tab and after each send.
 */
using AntDesign;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using ZenreZo.Client.Components.Tab;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Services.AlvilorAdmin;
using ZenreZo.Library.Models.ApiModels.AlvilorAdmin;

namespace ZenreZo.Client.Pages.TelegramSender;

/// <summary>
/// The park's newsletter: a post of text and up to 6 images sent to the park's Telegram channel,
/// and the history of sent posts. The limits follow the main admin's broadcast dialog.
/// </summary>
[Authorize(Roles = "push_sender")]
[Route("/telegramSender")]
public partial class TelegramSenderPage : BaseRazorComponent
{
    [Inject]
    private TelegramService telegramService { get; set; } = null!;

    private TelegramPosts activeTab = TelegramPosts.Action;
    /// <summary>
    /// Caps the images per post. The check counts the already uploaded images plus the new pick.
    /// </summary>
    private int maxFile = 6;
    /// <summary>
    /// Compared with the lower-cased extension, so a .PNG file is accepted too.
    /// </summary>
    private List<string> allowedExtensions = new List<string>() { ".png", ".jpg", ".jpeg", ".jfif" };
    private List<string> Files = new List<string>();
    private List<TelegramPostsDTO> posts = new List<TelegramPostsDTO>();
    private string message = "";
    private bool imageLoading;
    private bool sendLoading;

    /// <summary>
    /// This is async void because it overrides a void method, so no caller awaits it, and its
    /// exceptions are caught here.
    /// </summary>
    protected override async void LoadData()
    {
        try
        {
            _loading = true;
            StateHasChanged();
            posts = await telegramService.GetMessages();
        }
        catch (Exception ex)
        {
            Notice.Error(ex);
        }
        finally
        {
            _loading = false;
            StateHasChanged();
        }
    }

    private void ChangeTab(object tab)
    {
        // Clicking the tab that is already active does nothing. Only a real switch to History
        // reloads the list.
        if (tab is TelegramPosts state && activeTab != state)
        {
            activeTab = state;
            if (activeTab == TelegramPosts.History)
                LoadData();
        }
    }

    private async Task LoadFile(InputFileChangeEventArgs e)
    {
        try
        {
            imageLoading = true;
            // Checked before any file is read: with 4 images uploaded, picking 3 gives 7 > 6, and
            // the whole pick is refused. This check also keeps the pick within the limit passed to
            // GetMultipleFiles, which throws when the limit is exceeded.
            if (Files.Count + e.FileCount > maxFile)
            {
                Notice.Show($"Вы не можете загружать более {maxFile} файлов.");
                return;
            }
            var loadedFiles = e.GetMultipleFiles(maxFile);
            // The limit is 3 * 1024 * 1024 = 3,145,728 bytes.
            long maxSizeBytes = 3 * 1024 * 1024;
            // One oversized or wrongly typed file rejects the whole pick, so a pick is never
            // partly uploaded.
            if (loadedFiles.Any(a => a.Size > maxSizeBytes))
            {
                Notice.Show("Размер файла должен быть менее 3МБ.");
                return;
            }
            var wrongFile = loadedFiles.FirstOrDefault(f => !allowedExtensions.Contains(Path.GetExtension(f.Name).ToLower()));
            if (wrongFile != null)
            {
                Notice.Show("Неподдерживаемый тип файла " + wrongFile.Name + ". Поддерживаемые типы: " + string.Join(", ", allowedExtensions));
                return;
            }
            // Files upload only after every check passes. The paths the server returns are
            // appended, not the local file names.
            var uploaded = await telegramService.UploadFiles(loadedFiles.ToList());
            if (uploaded.IsSuccess && uploaded.Data != null)
                Files.AddRange(uploaded.Data);
            else
                Notice.Show(uploaded.Message);
        }
        catch (Exception ex)
        {
            Notice.Error(ex);
        }
        finally
        {
            // The finally block clears imageLoading, including after the early returns above.
            imageLoading = false;
        }
    }

    private void RemoveFile(string file)
    {
        Files.Remove(file);
    }

    /// <summary>
    /// Sends the post to the token's park (TaxiParkId stays empty); an empty text is not sent.
    /// </summary>
    private async Task Send()
    {
        if (string.IsNullOrWhiteSpace(message))
        {
            Notice.Show("Введите текст сообщения");
            return;
        }
        try
        {
            sendLoading = true;
            // A copy of Files is sent, so later changes to the list don't touch the request.
            var sent = await telegramService.SendMessage(new TelegramPostRequest { ImagePaths = Files.ToList(), Message = message, TaxiParkId = Guid.Empty });
            if (!sent)
            {
                Notice.Show("Сообщение не отправлено");
                return;
            }
            Notice.Success("Сообщение отправлено");
            message = "";
            // A new list empties the image previews for the next post.
            Files = new List<string>();
            LoadData();
        }
        catch (Exception ex)
        {
            Notice.Error(ex);
        }
        finally
        {
            sendLoading = false;
        }
    }
}
