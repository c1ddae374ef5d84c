/*
 * Several roles come in pairs whose names differ only in case or spelling but share a label, such
 * as Admin and admin or RefundDelivery and refund_delivery. These are distinct members with
 * distinct values, so a key must be matched with its exact spelling.
 */
using System.ComponentModel;

namespace ZenreZo.Library.Enums
{
    /// <summary>
    /// User roles. Member names match the role keys in the token; the description is the label shown to users.
    /// </summary>
    public enum RoleEnums
    {
        [Description("Администратор")]
        Admin,
        [Description("Настройки")]
        Setting,
        [Description("Пользователи")]
        setting_user,
        [Description("Водители")]
        driver,
        [Description("Транзакции")]
        Transactions,
        [Description("Водителям")]
        ChargeFromDriverDeposit,
        [Description("Пополнение депозита")]
        fill_deposite,
        [Description("Возмещение по доставке")]
        RefundDelivery,
        /// <summary>
        /// This has the same label as Admin; only the lower-case spelling tells the two apart.
        /// </summary>
        [Description("Администратор")]
        admin,
        [Description("Водители")]
        drivers,
        [Description("Профиль водителя")]
        driverProfile,
        [Description("Транзакции")]
        transactions,
        [Description("Баланс депозита")]
        viewDepositBalance,
        [Description("Экспорт транзакций")]
        transactionExport,
        [Description("О компании")]
        setting_info,
        [Description("Контакты")]
        setting_contact,
        [Description("ПИНФЛ")]
        setting_pinfl,
        [Description("Водителям")]
        chargeFromDriverDeposit,
        [Description("Возмещение по доставке")]
        refund_delivery,
        /// <summary>
        /// salary is labelled as a file upload, not by its own name.
        /// </summary>
        [Description("Загрузка файла")]
        salary,
        [Description("История кошелька")]
        debit_history,
        [Description("Самозанятость")]
        self_employment,
        [Description("Рассылка")]
        push_sender
    }
}
