/*
 * Opens AntDesign notifications with the message as the description. Error and Success only choose
 * a default type and pass on to Show.
 */
using AntDesign;

namespace ZenreZo.Client.Utils;

/// <summary>
/// Shows AntDesign notifications.
/// </summary>
public class NoticeHelper
{
    private readonly INotificationService _notification;

    public NoticeHelper(INotificationService notification)
    {
        _notification = notification;
    }

    public void Error(Exception ex, string title = "", NotificationType type = NotificationType.Error)
    {
        Show(ex.Message, title, type);
    }

    public void Show(string message, string title = "", NotificationType type = NotificationType.Error)
    {
        // An empty title becomes the success title for the Success type and the error title for
        // every other type, warnings included.
        _notification.Open(new NotificationConfig
        {
            Message = string.IsNullOrEmpty(title) ? (type == NotificationType.Success ? "Успешно" : "Ошибка") : title,
            Description = message,
            NotificationType = type
        });
    }

    public void Success(string message, string title = "", NotificationType type = NotificationType.Success)
    {
        Show(message, title, type);
    }
}
