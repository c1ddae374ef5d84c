/*
 * Enums naming the tab and filter options of client components. Most members carry a Description
 * attribute from System.ComponentModel holding a Russian display label. No member sets an explicit
 * value, so each enum numbers its members from zero in declaration order. Reordering or inserting
 * a member therefore changes the numbers of the members after it.
 */
using System.ComponentModel;

namespace ZenreZo.Client.Components.Tab;

public enum SelfEmpCommitentTabs
{
    [Description("Все")]
    All,

    [Description("Самозанятые")]
    SelfEmployed,

    [Description("Не самозанятые")]
    NoSelfEmployed,

    [Description("Комитент")]
    Commitent,

    [Description("Не комитент")]
    NoCommitent
}

public enum PinflsTabs
{
    [Description("С пинфл")]
    WithPinfsl,

    [Description("Без пинфл")]
    WithOutPinfsl
}

public enum SelfEmpDriverInfoTabs
{
    [Description("Основная информация")]
    Main,

    [Description("Информация о комитенте")]
    Commitent,

    [Description("История действий")]
    History
}

public enum TelegramPosts
{
    [Description("Отправить")]
    Action,

    [Description("История")]
    History
}

public enum AboutCompanyTabs
{
    [Description("О компании")]
    About,

    [Description("Транзакции")]
    Transaction
}

public enum DebitHistoryTabs
{
    [Description("Плата за обслуживание")]
    ServiceFees,

    [Description("История пополнения депозита")]
    DepositFills
}

public enum ParkProfits
{
    [Description("Оборот таксопарков")]
    Table,

    [Description("Диаграмма оборот")]
    Chart
}

public enum DriversTabs
{
    [Description("В боте")]
    BotDriver,

    [Description("Нет в боте")]
    NoBot,

    [Description("Не активные")]
    InActive
}

public enum StatsTab
{
    [Description("Месячно")]
    Month,

    [Description("Ежемесячно")]
    Monthly,

    [Description("Водители и цены")]
    ParkDriverPriceStats
}

/// <summary>
/// Unlike the other enums, these members carry no Description attribute.
/// </summary>
public enum TransactionsTabs
{
    Transactions,
    BalanceInfo
}

/// <summary>
/// All is 0, Taxi 1 and Delivery 2.
/// </summary>
public enum ParkTypes
{
    [Description("Все")]
    All,
    [Description("Такси")]
    Taxi,
    [Description("Доставка")]
    Delivery
}

/// <summary>
/// The trailing comma after BankTransfer adds no member.
/// </summary>
public enum ServiceFeeTabs
{
    [Description("Все")]
    All,

    [Description("Абон плата")]
    ServiceFee,

    [Description("Регистрация")]
    Registration,

    [Description("Через банк")]
    BankTransfer,
}
