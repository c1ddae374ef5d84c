/*
 * Provides Russian UI labels as public static strings that callers read directly, with no lookup
 * or culture switching. The fields are not readonly, so any assignment replaces a label for every
 * later reader.
 */
namespace ZenreZo.Client.Resources.Words;

public static class Strings
{
    public static string Add = "Добавить";
    public static string Refresh = "Обновить";
    public static string Reset = "Сбросить";
    /// <summary>
    /// The two Excel captions begin with a space that stays part of the value wherever it is shown
    /// or concatenated.
    /// </summary>
    public static string ExportExcel = " Экспорт в Excel";
    public static string ImportExcel = " Импорт в Excel";

    public static string Name = "Имя";
    public static string Phone = "Телефон";
    public static string Additional_Info = "Доп. инфо";
    public static string Active = "Актив";
    public static string Select_User = "Выберите пользователя";

    /// <summary>
    /// The embedded \r\n splits this label into two lines only where line breaks are preserved; in
    /// ordinary HTML text flow it collapses to a single space.
    /// </summary>
    public static string AccessKatmPercent = "Разрешающая сумма (%).\r\nРазрешить ссуды до определенного процента от ежемесячного дохода";
    public static string AccessMib = "Максимальная сумма долга от MIB";
    public static string DailyCount = "Количество ежедневных запросов";
    public static string AccessAmount = "Разрешающая сумма. (Итого)";

    public static string SearchPlaceholder = "Нажмите Enter для поиска";

    public static string Action = "Действие";
    public static string Sure_To_Delete = "Удалить?";

    public static string YES = "Да";
    public static string NO = "Нет";

    public static string Delete = "Удалить";
    public static string Edit = "Редактировать";
    public static string Save = "Сохранить";
    public static string Cancel = "Отменить";
    public static string Logout = "Выйти";

    /// <summary>
    /// Navigation and section titles. Callers reference each one by field name, so renaming a field
    /// breaks every caller, while changing only the text does not.
    /// </summary>
    public static string Requests = "Запросы";
    public static string Users = "Пользователы";
    public static string User = "Пользователь";
    public static string Client = "Клиент";
    public static string Drivers = "Водители";
    public static string SelfEmployment = "Самозанятость";
    public static string Newslatter = "Рассылка";
    public static string Transactions = "Tранзакции";
    public static string Setting = "Настройка";
    public static string LastUpdateDriver = "Последние выгрузка";

    public static string Filter = "Фильтр";
    public static string Type = "Тип";
    public static string SendStatus = "Статус отправки";
    public static string Date = "Дата";
    public static string ConfirmDataAndSend = "Подтвердить дата и отправить";

    /// <summary>
    /// Labels for identity and address columns.
    /// </summary>
    public static string PINFL = "ПИНФЛ";
    public static string Region = "Область";
    public static string District = "Район";
    public static string Village = "Улица";

    public static string TaxiParks = "Таксопарки";
    public static string Profits = "Оборот";
    public static string DebtStats = "Статистика долга";
    public static string DriverStats = "Статистика водителя";
    public static string DriverActions = "Действия водителя";
}
