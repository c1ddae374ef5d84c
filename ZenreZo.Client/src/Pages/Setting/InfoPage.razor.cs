/*
 * Loads a partner's settings into one model, lets the user edit them, and sends them back, all
 * drawn in code through RenderTreeBuilder. OnInitializedAsync loads data in a fixed order: the
 * partner record, the balance, the work rules, the signed documents and the transaction
 * categories. Inputs write straight into partnerModel through setter lambdas. Save sends the whole
 * model and SaveBank sends only its bank part. Four modal dialogs sit beside the form, each opened
 * and closed by a visibility flag: category picker, wallet transactions, signed documents and
 * exceptional drivers. The exceptional drivers dialog keeps its own queue of edited rows, which it
 * sends on OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AntDesign;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using OneOf;
using ZenreZo.Client.Components;
using ZenreZo.Client.Components.Icons;
using ZenreZo.Client.Components.Tab;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Resources.Words;
using ZenreZo.Client.Services;
using ZenreZo.Client.Services.AppApi;
using ZenreZo.Client.Services.AppApi.DriverApi;
using ZenreZo.Client.Services.AppApi.PartnerApi;
using ZenreZo.Client.Services.AppApi.TermsApi;
using ZenreZo.Client.Services.FleetApi;
using ZenreZo.Client.Services.TalnorenApi;
using ZenreZo.Library.Models.ApiModels.Drivers.ExceptionalDrivers;
using ZenreZo.Library.Models.ApiModels.Fleets;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.Partners;
using ZenreZo.Library.Models.ApiModels.SelectModels;
using ZenreZo.Library.Models.ApiModels.Terms;
using ZenreZo.Library.Models.ApiModels.Transactions;
namespace ZenreZo.Client.Pages.Setting;
/// <summary>
/// Only users in the role named by SettingRoles.setting_info can reach the page at /info.
/// BuildRenderTree also wraps all output in RoleDirector with RoleEnums.Setting.
/// </summary>
[Authorize(Roles = nameof(SettingRoles.setting_info))]
[Route("/info")]
public class InfoPage : BaseRazorComponent
{
        #region Inject

        /// <summary>
        /// Injected services. Each load or save method calls one of them, checks IsSuccess, and
        /// only then reads Data, replacing a null Data with an empty value.
        /// </summary>
        [Inject] private PartnerApiService partnerApi { get; set; }
        [Inject] private TransactionCategoryApiService categoryApi { get; set; }
        [Inject] private MessageService _message { get; set; }
        [Inject] private ModalService _modalService { get; set; }

        /// <summary>
        /// Used for the partner balance and overdraft, the wallet transaction list, and the company
        /// lookup by TIN in loadCompanyInfo.
        /// </summary>
        [Inject] private TalnorenApiService talnorenApi { get; set; }

        [Inject] private TermsService TermsService { get; set; }

        /// <summary>
        /// Supplies the work rule list used by every rule select, and the fleet driver search that
        /// LoadData falls back to.
        /// </summary>
        [Inject] private FleetApiService fleetService { get; set; }

        /// <summary>
        /// Reads one page of exceptional drivers in LoadData and writes the queued edits in
        /// updateExceptionalDrivers.
        /// </summary>
        [Inject] private DriverExceptionalService driverExceptionalService { get; set; }

        #endregion
        int afterChargeForRequest { get; set; }
        bool checkSelfEmployment { get; set; }
        /// <summary>
        /// Stays null until partnerModel Get succeeds. BuildRenderTree checks for null before
        /// drawing the form, so a failed load leaves only the modals and, when userData is set,
        /// NoAccessPage.
        /// </summary>
        PartnerInfoModel partnerModel;
        /// <summary>
        /// Every transaction category from categoryApi. It is the source that
        /// refreshAccessCategories filters each time the rules change.
        /// </summary>
        List<IdNameModel> categories = new List<IdNameModel>();
        /// <summary>
        /// Categories not yet used by any balance rule, sorted by name. It is the list shown in the
        /// category picker.
        /// </summary>
        List<IdNameModel> accessCategories = new List<IdNameModel>();
        /// <summary>
        /// Options for every work rule select. It always holds an entry with an empty Id, so a
        /// select can show "nothing chosen".
        /// </summary>
        List<WorkRule> workRules = new List<WorkRule>();
        /// <summary>
        /// Visibility flags for the four modals, passed as Visible in BuildRenderTree. Each show
        /// method sets its flag true and each hide or cancel handler sets it false.
        /// </summary>
        bool _exceptionalDriversVisible = false;
        bool _categoryListVisible = false;
        bool _transactionVisible = false;
        bool _contractsVisible = false;
        /// <summary>
        /// True while OnInitializedAsync runs. BuildRenderTree shows only a spinner while it is
        /// true, and LoadData does nothing while it is true.
        /// </summary>
        bool loading = false;

        /// <summary>
        /// Expanded state of the driver, self-employment and courier cards. Each card shows inputs
        /// when its flag is true and a read-only summary when it is false.
        /// </summary>
        bool showDriverInfo = false;
        bool showSelfEmployment = false;
        bool showCourierInfo = false;

        /// <summary>
        /// Value for the disabled select shown when SelfEmployment is null. The select needs a
        /// string to bind to, and this one is never sent anywhere.
        /// </summary>
        string workIdNotUsed = "";
        /// <summary>
        /// Stays empty unless the work rule fetch fails. When it is set, the expanded
        /// self-employment card shows this text in place of the rule select.
        /// </summary>
        string GetWorkRuleErrorMessage = "";

        /// <summary>
        /// The loads run in sequence, and each later step depends on the earlier ones. Work rules
        /// are fetched only when the partner has SelfEmployment. refreshAccessCategories needs both
        /// partnerModel and categories. A failed partner Get returns early, and finally still
        /// clears the spinner.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // StateHasChanged runs before the first await, so the spinner appears while the
                // partner request is still pending.
                loading = true;
                StateHasChanged();
                var result = await partnerApi.Get();
                if (result.IsSuccess)
                {
                    // A successful call with no data still yields a non-null model, so the later
                    // steps and the render can read it.
                    partnerModel = result.Data ?? new PartnerInfoModel();

                    // partner balance
                    var balanceCheckResult = await talnorenApi.PartnerBalance();
                    // "#,##0" adds group separators and drops decimals. For example, 1234567.8
                    // becomes "1,234,568" in a culture whose separator is a comma. If the call
                    // returns no data, the ?. chain yields null and the field becomes an empty
                    // string.
                    partnerBalance = balanceCheckResult?.Data?.Balance.ToString("#,##0") ?? "";
                    overdraft = balanceCheckResult?.Data?.Overdraft.ToString("#,##0") ?? "";
                }
                else
                {
                    // Returning here skips work rules, contracts and categories and leaves
                    // partnerModel null. The form is therefore not drawn, but the finally block
                    // still runs.
                    Notice.Show(result.Message, "", NotificationType.Error);
                    return;
                }

                // Work rules matter only for self-employment settings. Without SelfEmployment, the
                // list gets just the placeholder entry in the else branch.
                if (partnerModel.SelfEmployment != null)
                {
                    var work_rules = await fleetService.WorkRules();

                    if (work_rules.IsSuccess)
                    {
                        workRules = work_rules.Data ?? new List<WorkRule>();
                        // Adds a placeholder with an empty Id, so picking it stores an empty rule
                        // Id, which the summary shows as "not chosen".
                        workRules.Add(new()
                        {
                            Id = "",
                            Name = "Не выбрано",
                            is_enabled = true
                        });
                        // The empty Id sorts before every non-empty Id, so after this sort the
                        // placeholder is the first option.
                        workRules = workRules.OrderBy(o => o.Id).ToList();
                    }
                    else
                    {
                        // Falls back to a fixed text when the server gives no message. A non-empty
                        // value here replaces the rule select in RenderSelfEmploymentCard.
                        GetWorkRuleErrorMessage = !string.IsNullOrEmpty(work_rules.Message)
                            ? work_rules.Message
                            : "Не удалось получить рабочие правила";
                            
                        Notice.Show(work_rules.Message, "", NotificationType.Error);
                    }
                }
                else
                {
                    // Gives the disabled select shown for a partner without SelfEmployment a
                    // single entry to display.
                    workRules.Add(new()
                    {
                        Id = "",
                        Name = "Не выбрано",
                        is_enabled = true
                    });
                }

                // Awaited here so that the signed documents button, drawn only when signedDocs is
                // non-empty, appears on the first full render.
                await LoadContracts();

                // Only after this load can refreshAccessCategories compute the picker list from
                // categories minus the categories already used in BalanceRuleList.
                var categoryResult = await categoryApi.List();
                categories = categoryResult.Data ?? new List<IdNameModel>();
                refreshAccessCategories();
                loading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Catches a failure in any of the awaited calls. Depending on where it failed,
                // partnerModel may already be set, and then the form is drawn with whatever
                // loaded.
                Notice.Error(ex, "", NotificationType.Error);
            }
            finally
            {
                // Repeated here so that the early return and the exception path also drop the
                // spinner.
                loading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Keeps each category whose Id appears in no BalanceRuleList entry, then sorts by Name.
        /// For example, categories 1, 2 and 3 with one rule for category 2 give 1 and 3, and total
        /// becomes 2. It is called after every rule add or remove, so the picker never offers a
        /// category that is already used.
        /// </summary>
        private void refreshAccessCategories()
        {
            accessCategories =
                categories.Where(w => !partnerModel.BalanceRuleList.Any(a => a.CategoryId == w.Id))
                    .OrderBy(o => o.Name)
                    .ToList();
            total = accessCategories.Count();
        }

        /// <summary>
        /// async void so a click lambda can start it. Every exception is caught inside. Only the
        /// company name is checked before the whole model, including balance rules and card
        /// settings, is sent to Update.
        /// </summary>
        async void Save()
        {
            try
            {
                if (string.IsNullOrEmpty(partnerModel.Name))
                {
                    _message.Warning("Укажите название компании");
                    return;
                }

                var result = await partnerApi.Update(partnerModel);
                if (result.IsSuccess)
                {
                    // The server's answer replaces the local model, so the page shows what was
                    // stored. A null Data resets the page to an empty model.
                    partnerModel = result.Data ?? new PartnerInfoModel();
                    StateHasChanged();
                    _message.Success("Изменение успешно сохранено");
                }
                else
                {
                    Notice.Show(result.Message, "", NotificationType.Error);
                }
            }
            catch (Exception e)
            {
                Notice.Error(e, "", NotificationType.Error);
            }
        }

        /// <summary>
        /// Checks TIN, MFO and account number in that order and warns about the first one that is
        /// empty. Only BankData is sent, but the reply is a whole PartnerInfoModel that replaces
        /// partnerModel, so unsaved edits elsewhere on the page give way to the server's values.
        /// </summary>
        async void SaveBank()
        {
            try
            {
                if (string.IsNullOrEmpty(partnerModel.BankData.CompanyTin))
                {
                    _message.Warning("Укажите ИНН");
                    return;
                }

                if (string.IsNullOrEmpty(partnerModel.BankData.CompanyMFO))
                {
                    _message.Warning("Укажите МФО");
                    return;
                }

                if (string.IsNullOrEmpty(partnerModel.BankData.CompanyAccountNo))
                {
                    _message.Warning("Укажите Расчетный счет");
                    return;
                }

                if (string.IsNullOrEmpty(partnerModel.BankData.DocNumber))
                {
                    // An empty contract number is sent as "1". It is written into the model first,
                    // so the page keeps showing that value.
                    partnerModel.BankData.DocNumber = "1";
                }

                var result = await partnerApi.UpdateBank(partnerModel.BankData);
                if (result.IsSuccess)
                {
                    partnerModel = result.Data ?? new PartnerInfoModel();
                    _message.Success("Изменение успешно сохранено");
                }
                else
                {
                    Notice.Show(result.Message, "", NotificationType.Error);
                }

                // Renders after both success and failure, so a new BankData.Id returned by the
                // server switches the bank card to its read-only form.
                StateHasChanged();
            }
            catch (Exception e)
            {
                Notice.Error(e, "", NotificationType.Error);
            }
        }

        /// <summary>
        /// Records which rule column opened the picker. HandleOk gives every new rule this type.
        /// </summary>
        BalanceRuleType currentCategorytype = BalanceRuleType.none;

        /// <summary>
        /// Called from the AddClick of a balance rule column, with that column's type.
        /// </summary>
        private void showCategoryList(BalanceRuleType type)
        {
            currentCategorytype = type;
            _categoryListVisible = true;
            StateHasChanged();
        }

        /// <summary>
        /// Categories ticked in the open picker. Both HandleOk and HandleCancel clear it, so every
        /// opening starts with nothing ticked.
        /// </summary>
        List<IdNameModel> selectedRows = new List<IdNameModel>();

        /// <summary>
        /// Matches the rule itself, since unsaved rules all have Id 0. The refresh puts the category
        /// back into the pick list.
        /// </summary>
        private void removeItem(BalanceRuleType type, PartnerBalanceRuleModel item)
        {
            var c = partnerModel.BalanceRuleList.FirstOrDefault(f => f == item);

            if (c != null)
                partnerModel.BalanceRuleList.Remove(c);

            refreshAccessCategories();
        }

        private string FormatPercent(int value)
        {
            return $"{value}%";
        }

        /// <summary>
        /// Removes every percent sign wherever it appears, and leaves the rest of the text for
        /// InputNumber to parse.
        /// </summary>
        private string ParsePercent(string value)
        {
            return value.Replace("%", "");
        }

        /// <summary>
        /// Text in the exceptional drivers search box. LoadData uses it to decide whether to fall
        /// back to the fleet driver search.
        /// </summary>
        string searchText = "";

        #region CategoryClicked

        /// <summary>
        /// Toggles a category in selectedRows by Id: a click on a ticked category unticks it. It
        /// awaits nothing, so it completes at once.
        /// </summary>
        private async Task ItemClicked(IdNameModel item)
        {
            var c = selectedRows.FirstOrDefault(f => f.Id == item.Id);

            if (c != null)
                selectedRows.Remove(c);
            else
                selectedRows.Add(item);

            StateHasChanged();
        }

        /// <summary>
        /// Turns each ticked category into a new rule of the current type. For example, ticking two
        /// categories after opening the picker from the "charge" column adds two charge rules. The
        /// new rules keep a default Id, which is why removeItem matches by reference. They exist
        /// only in memory until Save. The refresh then drops them from the picker list.
        /// </summary>
        private async Task HandleOk(MouseEventArgs e)
        {
            partnerModel.BalanceRuleList.AddRange(selectedRows.ToList().Select(s =>
                new PartnerBalanceRuleModel { CategoryId = s.Id, Name = s.Name, Type = currentCategorytype }).ToList());
            _categoryListVisible = false;
            selectedRows = new List<IdNameModel>();
            refreshAccessCategories();
            StateHasChanged();
        }

        /// <summary>
        /// Closes the picker and drops the ticks without touching any rule. It is also wired to the
        /// close icon used by the category and transaction modals.
        /// </summary>
        private void HandleCancel(MouseEventArgs e)
        {
            _categoryListVisible = false;
            selectedRows = new List<IdNameModel>();
            StateHasChanged();
        }

        #endregion

        /// <summary>
        /// Preformatted balance and overdraft strings shown in disabled inputs. Their setters
        /// change only these strings, never the server data.
        /// </summary>
        string partnerBalance = "";
        string overdraft = "";

        /// <summary>
        /// Flips the flag that RenderCourierCard reads. RenderCardHeader's caret icon calls this
        /// and the two toggles below.
        /// </summary>
        private void showCourierInfoClicked()
        {
            showCourierInfo = !showCourierInfo;
            StateHasChanged();
        }

        private void showDriverInfoClicked()
        {
            showDriverInfo = !showDriverInfo;
            StateHasChanged();
        }

        private void showSelfEmploymentoClicked()
        {
            showSelfEmployment = !showSelfEmployment;
            StateHasChanged();
        }

        #region Exceptional driver

        /// <summary>
        /// exceptionalDrivers holds the rows of the page shown in the dialog.
        /// update_ExceptionalDrivers holds the rows edited since the dialog opened. The queue holds
        /// the same objects as the rows, so a later edit to a queued row also changes what Update
        /// sends.
        /// </summary>
        List<ExceptionalDriverModel> exceptionalDrivers = new List<ExceptionalDriverModel>();
        List<ExceptionalDriverModel> update_ExceptionalDrivers = new List<ExceptionalDriverModel>();

        /// <summary>
        /// Finds the row by DriverId, applies the change that type selects, then queues the row if
        /// it is not already queued. An IgnoreWorkRule click always queues. The other changes queue
        /// only if a comment or either rule Id is non-empty afterwards. For example, clearing the
        /// comment of a row with no rules does not queue it. A queued row is never removed from the
        /// queue.
        /// </summary>
        private void ExceptionalDriverChange(ExceptionalDriverModel driverModel,
            string comment = "",
            WorkRule? workRule = null,
            ExceptionDrType type = ExceptionDrType.Comment)
        {
            // A DriverId not in the current page list finds nothing, and the change is dropped.
            var driver = exceptionalDrivers.FirstOrDefault(f => f.DriverId == driverModel.DriverId);
            if (driver != null)
            {
                switch (type)
                {
                    case ExceptionDrType.Comment:
                        driver.Comment = comment;
                        break;
                    case ExceptionDrType.WorkRuleCancel:
                        // A cleared select passes a null WorkRule, which is stored as an empty Id.
                        driver.CancelWorkRuleId = workRule?.Id ?? "";
                        break;
                    case ExceptionDrType.WorkRuleRegister:
                        driver.RegisterWorkRuleId = workRule?.Id ?? "";
                        break;
                    case ExceptionDrType.IgnoreWorkRule:
                        // Flips the value rather than setting it, so each click toggles it.
                        driver.IgnoreWorkRule = !driver.IgnoreWorkRule;
                        break;
                }

                var updatedDriver =
                    update_ExceptionalDrivers.FirstOrDefault(f => f.DriverId == driverModel.DriverId);

                if (updatedDriver == null)
                {
                    if (type == ExceptionDrType.IgnoreWorkRule
                        || !string.IsNullOrEmpty(driver.RegisterWorkRuleId)
                        || !string.IsNullOrEmpty(driver.CancelWorkRuleId)
                        || !string.IsNullOrEmpty(driver.Comment))
                    {
                        update_ExceptionalDrivers.Add(driver);
                    }
                }
            }
        }

        /// <summary>
        /// Flips the notify option of SelfEmployment in memory. It is sent only by Save, and
        /// nothing happens when the partner has no SelfEmployment.
        /// </summary>
        private void NotifyDriverWorkRuleChange()
        {
            if (partnerModel.SelfEmployment != null)
            {
                partnerModel.SelfEmployment.NotifyDriverWorkRuleChange = !partnerModel.SelfEmployment
                    .NotifyDriverWorkRuleChange;
                StateHasChanged();
            }
        }

        #endregion

        #region Wallet

        /// <summary>
        /// Rows for the transactions modal. The loading flag starts true, so the table shows its
        /// spinner until loadWalletData fills the list.
        /// </summary>
        List<WalletModel> wallets = new List<WalletModel>();
        bool isWalletLoading = true;

        /// <summary>
        /// Opens the modal with an empty list and the spinner on, then starts loadWalletData
        /// without waiting for it. The modal appears at once and the rows arrive later.
        /// </summary>
        private void showTransactions()
        {
            _transactionVisible = true;
            wallets = new List<WalletModel>();
            isWalletLoading = true;
            new Task(loadWalletData).Start();
            StateHasChanged();
        }

        /// <summary>
        /// Looks up the company by the typed TIN and overwrites name, MFO and account number with
        /// the result. A missing field becomes an empty string. With no TIN, nothing is requested.
        /// </summary>
        private async void loadCompanyInfo()
        {
            if(string.IsNullOrEmpty(partnerModel.BankData.CompanyTin))
                return;

            var result = await talnorenApi.GetBankData(partnerModel.BankData.CompanyTin);
            if (result.IsSuccess)
            {
                partnerModel.BankData.CompanyName = result.Data?.shortName ?? "";
                partnerModel.BankData.CompanyMFO = result.Data?.mfo ?? "";
                partnerModel.BankData.CompanyAccountNo = result.Data?.account ?? "";

                StateHasChanged();
            }
            else
            {
                Notice.Show(result.Message, "", NotificationType.Error);
            }
        }

        /// <summary>
        /// Runs from a task started in showTransactions, not from an event handler, so the
        /// re-render goes through InvokeAsync onto the component's dispatcher. A null result gives
        /// an empty table.
        /// </summary>
        private async void loadWalletData()
        {
            var result = await talnorenApi.Wallets();
            wallets = result?.Data ?? new List<WalletModel>();

            isWalletLoading = false;

            InvokeAsync(() => StateHasChanged());
        }

        #endregion

        /// <summary>
        /// Wired to the modal's OK, its cancel, and the OK button in its custom footer.
        /// </summary>
        private void hideTransactionModal()
        {
            _transactionVisible = false;
            StateHasChanged();
        }

        #region Droiver exteptions

        List<DriverInfo> driver_profiles { get; set; } = new List<DriverInfo>();

        /// <summary>
        /// Last fleet search result. LoadData turns it into extra rows when no exceptional driver
        /// matches.
        /// </summary>
        List<DriverInfo> fleetSearchDrs = new List<DriverInfo>();

        /// <summary>
        /// Passed to the dialog as ConfirmLoading, so its OK button shows progress while Update
        /// runs.
        /// </summary>
        bool exceptionalDriversSaving = false;

        /// <summary>
        /// Sends the queue only when it holds rows. After any server answer, success or failure,
        /// the queue is replaced with a new list, so a rejected batch is not kept for a later OK.
        /// finally always closes the dialog and clears the saving flag.
        /// </summary>
        private async void updateExceptionalDrivers()
        {
            exceptionalDriversSaving = true;
            StateHasChanged();
            try
            {
                if (update_ExceptionalDrivers.Count > 0)
                {
                    var result = await driverExceptionalService.Update(update_ExceptionalDrivers);

                    if (result.IsSuccess)
                    {
                        // Resets the search text passed to LoadData after a successful save.
                        searchTextValue = "";
                        Notice.Success("Исключения сохранены", "", NotificationType.Success);
                    }
                    else
                    {
                        Notice.Show(result.Message, "", NotificationType.Error);
                    }
                    update_ExceptionalDrivers = new List<ExceptionalDriverModel>();
                }
            }
            catch (Exception ex)
            {
                Notice.Error(ex, "", NotificationType.Error);
            }
            finally
            {
                _exceptionalDriversVisible = false;
                exceptionalDriversSaving = false;
                StateHasChanged();
            }

        }

        /// <summary>
        /// On open, the search is reset and LoadData is started without being awaited, then the list
        /// is reset.
        /// The pending queue is cleared at once, before any row can be edited, so an edit made right
        /// after opening is kept. Closing just hides the modal.
        /// Edits already applied to row objects are discarded when the list is reset on the next
        /// open.
        /// </summary>
        private async Task hideOpen_exceptionalDriver(bool isOpen)
        {
            // Also wired, with false, to the dialog's cancel, so closing without OK leaves the
            // queue unsent.
            _exceptionalDriversVisible = isOpen;
            if (isOpen)
            {
                searchTextValue = "";
                LoadData();
                exceptionalDrivers = new List<ExceptionalDriverModel>();
                update_ExceptionalDrivers = new List<ExceptionalDriverModel>();
                StateHasChanged();
                StateHasChanged();
                await Task.Delay(1500);
            }
            StateHasChanged();
            StateHasChanged();
        }

        bool _exceptionalDriversLoading = false;

        /// <summary>
        /// Skipped while the initial page load is still running. _exceptionalDriversLoading drives
        /// the table's loading state, and finally clears it on every path.
        /// </summary>
        protected override async void LoadData()
        {
            try
            {
                if (!loading)
                {
                    _exceptionalDriversLoading = true;
                    // Requests one page using the skip, page size and search value held by the
                    // base component. result.Total becomes the total shown by the table.
                    var result = await driverExceptionalService.Get(_pageSkip, _pageSize, searchTextValue);

                    if (result.IsSuccess)
                    {
                        exceptionalDrivers = result.Data ?? new List<ExceptionalDriverModel>();
                        _total = result.Total;

                        // When no exceptional driver matches the typed text, the fleet is searched
                        // instead. Its drivers are added as new rows carrying only name, car
                        // number, phone and DriverId. Such a row is sent only after an edit queues
                        // it and OK is pressed.
                        if (_total == 0 && !string.IsNullOrEmpty(searchText))
                        {
                            var data = await fleetService.Drivers(searchText);
                            fleetSearchDrs = data.Data ?? new List<DriverInfo>();
                            exceptionalDrivers.AddRange(fleetSearchDrs.Select(s =>
                                    new ExceptionalDriverModel
                                    {
                                        FullName = s.FullName,
                                        CarNumber = s.CarNumber,
                                        Phone = s.Phone,
                                        DriverId = s.DriverId
                                    })
                                .ToList());
                        }

                        // A driver already queued in this opening keeps its queued row, so an edit
                        // after a page change or a search reaches the row that Update sends.
                        exceptionalDrivers = exceptionalDrivers.Select(row => update_ExceptionalDrivers.FirstOrDefault(f => f.DriverId == row.DriverId) ?? row).ToList();
                    }
                    else
                    {
                        Notice.Show(result.Message, "", NotificationType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                Notice.Error(ex, "", NotificationType.Error);
            }
            finally
            {
                // Runs on every path, so the table spinner is cleared even after an error or when
                // the load was skipped.
                _exceptionalDriversLoading = false;
                StateHasChanged();
            }
        }

        #endregion

        private void hideContractsModal()
        {
            _contractsVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Shows the modal first, then reloads the documents. The modal's body shows a spinner
        /// through _contractsLoading while the request runs.
        /// </summary>
        private async Task showContractsModal()
        {
            _contractsVisible = true;
            StateHasChanged();
            await LoadContracts();
        }

        /// <summary>
        /// Signed documents shown in their modal. The button that opens the modal is drawn only
        /// when this list is non-empty.
        /// </summary>
        List<SignKeyResponse> signedDocs = new List<SignKeyResponse>();

        bool _contractsLoading = false;

        /// <summary>
        /// A failed response or an exception keeps the previous list and shows a notice. finally
        /// clears the loading flag and renders on every path.
        /// </summary>
        private async Task LoadContracts()
        {
            try
            {
                _contractsLoading = true;
                StateHasChanged();

                var signedDocsResponse = await TermsService.GetSignedDocuments();

                if (!signedDocsResponse.IsSuccess)
                {
                    Notice.Show(signedDocsResponse.Message, "", NotificationType.Error);
                    return;
                }

                signedDocs = signedDocsResponse.Data ?? new List<SignKeyResponse>();
            }
            catch (Exception ex)
            {
                Notice.Error(ex, "", NotificationType.Error);
                return;
            }
            finally
            {
                _contractsLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Tab chosen in the mobile tab bar. The mobile container shows only this tab's content,
        /// and the desktop row shows both.
        /// </summary>
        AboutCompanyTabs activeFilter = AboutCompanyTabs.About;

        int total = 0;

        /// <summary>
        /// Ignores any value that is not an AboutCompanyTabs. Only a real tab change updates
        /// activeFilter and calls ClearAndLoadData, and the page re-renders either way.
        /// </summary>
        void ActiveteTab(object tab)
        {
            if (tab is AboutCompanyTabs)
            {
                var act = (AboutCompanyTabs)tab;
                if (activeFilter != act)
                {
                    activeFilter = act;
                    ClearAndLoadData();
                }
            }

            StateHasChanged();
        }

        /// <summary>
        /// Strips the scheme from the current URI and keeps the text before the first dot, so a
        /// host of the form sub.domain gives "sub". Without a dot, the whole remainder is kept. It
        /// stores the result in SentryLogger.domain on every call. It returns true only for an
        /// exact, case-sensitive match with one of ten fixed names.
        /// </summary>
        private bool accessWorkRuleChange()
        {
            string subdomainName = NavManager.Uri.ToString();
            subdomainName = subdomainName.Replace("http://", "").Replace("https://", "");
            if (!String.IsNullOrWhiteSpace(subdomainName) && subdomainName.Contains(".")) {
                subdomainName = subdomainName.Split('.')[0];
            }
            SentryLogger.domain = subdomainName;
            return new List<string> { "unique", "tifa", "freshglobus", "sultanb", "sultans", "sultant", "chaqmoq", "chaqmoqn", "tashchaqmoq", "chaqmoqtezkordelivery" }.Contains(subdomainName);
        }

        #region Layout

        /// <summary>
        /// Static suffix icon shared by every work rule select on the page.
        /// </summary>
        private static readonly RenderFragment SelectSuffixIcon =
            builder => builder.AddMarkupContent(0, "<img src=\"Imgs/select-icon.svg\">");

        /// <summary>
        /// Everything is drawn inside RoleDirector's Page fragment. It shows a spinner while
        /// loading, the form once partnerModel exists, or NoAccessPage when partnerModel is null
        /// and userData is set. The four modals are emitted after that branch on every render, so
        /// each one opens as soon as its flag is true.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RoleDirector>(0);
            builder.AddAttribute(1, "Role", RoleEnums.Setting);
            builder.AddAttribute(2, "Page", (RenderFragment)(pageBuilder =>
            {
                // Both fragments are built once and placed in the desktop row and, by tab, in the
                // mobile container. The About inputs can therefore exist twice, both bound to the
                // same model fields.
                RenderFragment aboutContent = RenderAboutContent;
                RenderFragment balanceRulesContent = RenderBalanceRulesContent;

                if (loading)
                {
                    pageBuilder.OpenElement(462, "div");
                    pageBuilder.AddAttribute(463, "class", "w-100 d-flex vh-100 justify-content-center align-items-center");
                    pageBuilder.OpenComponent<Spin>(465);
                    pageBuilder.AddAttribute(466, "Spinning", loading);
                    pageBuilder.AddAttribute(467, "Size", "large");
                    pageBuilder.AddAttribute(468, "Tip", "Загрузка...");
                    pageBuilder.CloseComponent();
                    pageBuilder.CloseElement();
                }
                else if (partnerModel != null)
                {
                    pageBuilder.OpenElement(469, "div");
                    pageBuilder.AddAttribute(470, "class", "mobile");
                    pageBuilder.OpenComponent<MyTab>(472);
                    pageBuilder.AddAttribute(473, "ActiveTab", activeFilter);
                    // Tab clicks go to ActiveteTab, which switches the mobile content.
                    pageBuilder.AddAttribute(474, "ChangeTab", EventCallback.Factory.Create<object>(this, ActiveteTab));
                    pageBuilder.AddAttribute(475, "Rectangular", true);
                    pageBuilder.AddAttribute(476, "Style", "width:100%");
                    pageBuilder.AddAttribute(477, "WrapperStyle", "width:100%; padding-bottom:10px");
                    pageBuilder.AddAttribute(478, "MyTabItemm", (RenderFragment)(tabBuilder =>
                    {
                        tabBuilder.OpenComponent<MyTabItem>(479);
                        tabBuilder.AddAttribute(480, "Tab", AboutCompanyTabs.About);
                        tabBuilder.AddAttribute(481, "Style", "font-size:14px;");
                        tabBuilder.CloseComponent();
                        tabBuilder.OpenComponent<MyTabItem>(483);
                        tabBuilder.AddAttribute(484, "Tab", AboutCompanyTabs.Transaction);
                        tabBuilder.AddAttribute(485, "Style", "font-size:14px;");
                        tabBuilder.CloseComponent();
                    }));
                    pageBuilder.CloseComponent();
                    pageBuilder.CloseElement();

                    pageBuilder.OpenElement(487, "div");
                    pageBuilder.AddAttribute(488, "class", "o-card");
                    pageBuilder.AddAttribute(489, "style", "padding:16px");

                    pageBuilder.OpenElement(491, "div");
                    pageBuilder.AddAttribute(492, "class", "row pc-visible");
                    // The desktop row carries pc-visible and shows both sections side by side.
                    pageBuilder.AddContent(494, aboutContent);
                    pageBuilder.AddContent(496, balanceRulesContent);
                    pageBuilder.CloseElement();

                    pageBuilder.OpenElement(498, "div");
                    pageBuilder.AddAttribute(499, "class", "mobile-visible");
                    // The mobile container carries mobile-visible and shows only the section of
                    // the active tab.
                    if (activeFilter == AboutCompanyTabs.About)
                        pageBuilder.AddContent(501, aboutContent);
                    else
                        pageBuilder.AddContent(502, balanceRulesContent);
                    pageBuilder.CloseElement();

                    pageBuilder.OpenElement(504, "button");
                    pageBuilder.AddAttribute(505, "class", "btn-add save-btn-info");
                    // Wrapped in a lambda because Save takes no arguments and returns void. The
                    // click starts it without waiting for it.
                    pageBuilder.AddAttribute(506, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => Save()));
                    pageBuilder.OpenComponent<Icon>(508);
                    pageBuilder.AddAttribute(509, "Type", "save");
                    pageBuilder.CloseComponent();
                    pageBuilder.OpenElement(511, "div");
                    pageBuilder.AddAttribute(512, "class", "pc");
                    pageBuilder.AddContent(514, Strings.Save);
                    pageBuilder.CloseElement();
                    pageBuilder.CloseElement();

                    pageBuilder.CloseElement();
                }
                else if (userData != null)
                {
                    pageBuilder.OpenComponent<NoAccessPage>(515);
                    pageBuilder.CloseComponent();
                }

                // Replaces the picker's default footer. Its OK and Cancel buttons call the same
                // handlers as the modal's own OnOk and OnCancel. SetKey keeps each button's
                // identity across renders.
                RenderFragment categoryFooter = footerBuilder =>
                {
                    footerBuilder.OpenComponent<Template>(0);
                    footerBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(buttonsBuilder =>
                    {
                        buttonsBuilder.OpenComponent<Button>(0);
                        buttonsBuilder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOk));
                        buttonsBuilder.AddAttribute(2, "HtmlType", "submit");
                        buttonsBuilder.AddAttribute(3, "Type", "primary");
                        buttonsBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Ок")));
                        buttonsBuilder.SetKey("submit");
                        buttonsBuilder.CloseComponent();
                        buttonsBuilder.OpenComponent<Button>(5);
                        buttonsBuilder.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
                        buttonsBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Отмена")));
                        buttonsBuilder.SetKey("back");
                        buttonsBuilder.CloseComponent();
                    }));
                    footerBuilder.CloseComponent();
                };

                // The transactions modal gets a single OK button that only closes it.
                RenderFragment transactionFooter = footerBuilder =>
                {
                    footerBuilder.OpenComponent<Template>(0);
                    footerBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(buttonsBuilder =>
                    {
                        buttonsBuilder.OpenComponent<Button>(0);
                        buttonsBuilder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, hideTransactionModal));
                        buttonsBuilder.AddAttribute(2, "HtmlType", "submit");
                        buttonsBuilder.AddAttribute(3, "Type", "primary");
                        buttonsBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Ок")));
                        buttonsBuilder.SetKey("submit");
                        buttonsBuilder.CloseComponent();
                    }));
                    footerBuilder.CloseComponent();
                };

                // An empty Template, so the signed documents modal shows no footer buttons.
                RenderFragment contractsFooter = footerBuilder =>
                {
                    footerBuilder.OpenComponent<Template>(0);
                    footerBuilder.CloseComponent();
                };

                // A clickable close icon whose click runs HandleCancel. The same fragment is
                // passed to both the category and the transaction modals.
                RenderFragment closeIcon = iconBuilder =>
                {
                    iconBuilder.OpenComponent<Template>(0);
                    iconBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(b =>
                    {
                        b.OpenElement(0, "div");
                        b.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
                        b.OpenComponent<IconModelClose>(2);
                        b.CloseComponent();
                        b.CloseElement();
                    }));
                    iconBuilder.CloseComponent();
                };

                // Category picker. Its body lists accessCategories, and OK turns the ticked ones
                // into rules of currentCategorytype.
                pageBuilder.OpenComponent<Modal>(544);
                pageBuilder.AddAttribute(545, "Title", "Выберите категории");
                pageBuilder.AddAttribute(546, "Visible", _categoryListVisible);
                pageBuilder.AddAttribute(547, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOk));
                pageBuilder.AddAttribute(548, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
                pageBuilder.AddAttribute(549, "CloseIcon", closeIcon);
                // Footer takes a nullable OneOf of text or fragment, so the fragment is wrapped
                // explicitly.
                pageBuilder.AddAttribute(550, "Footer", new OneOf<string, RenderFragment>?(categoryFooter));
                pageBuilder.AddAttribute(551, "ChildContent", (RenderFragment)RenderCategoryList);
                pageBuilder.CloseComponent();

                pageBuilder.OpenComponent<Modal>(577);
                pageBuilder.AddAttribute(578, "Title", "Подписанные документы");
                pageBuilder.AddAttribute(579, "Visible", _contractsVisible);
                pageBuilder.AddAttribute(580, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, hideContractsModal));
                pageBuilder.AddAttribute(581, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, hideContractsModal));
                pageBuilder.AddAttribute(582, "Footer", new OneOf<string, RenderFragment>?(contractsFooter));
                pageBuilder.AddAttribute(583, "ChildContent", (RenderFragment)RenderSignedDocuments);
                pageBuilder.CloseComponent();

                // Wallet transactions, 800 wide. Every way of closing it just clears
                // _transactionVisible.
                pageBuilder.OpenComponent<Modal>(629);
                pageBuilder.AddAttribute(630, "Title", "Транзакции");
                pageBuilder.AddAttribute(631, "Visible", _transactionVisible);
                pageBuilder.AddAttribute(632, "Width", (OneOf<string, double>)800d);
                pageBuilder.AddAttribute(633, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, hideTransactionModal));
                pageBuilder.AddAttribute(634, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, hideTransactionModal));
                pageBuilder.AddAttribute(635, "CloseIcon", closeIcon);
                pageBuilder.AddAttribute(636, "Footer", new OneOf<string, RenderFragment>?(transactionFooter));
                pageBuilder.AddAttribute(637, "ChildContent", (RenderFragment)RenderWallets);
                pageBuilder.CloseComponent();

                // Exceptional drivers, 1400 wide. OK sends the queued edits through
                // updateExceptionalDrivers, and cancel closes the dialog without sending them.
                pageBuilder.OpenComponent<Modal>(666);
                pageBuilder.AddAttribute(667, "Title", "Исключительные водители");
                pageBuilder.AddAttribute(668, "Visible", _exceptionalDriversVisible);
                pageBuilder.AddAttribute(669, "Width", (OneOf<string, double>)1400d);
                pageBuilder.AddAttribute(670, "ConfirmLoading", exceptionalDriversSaving);
                pageBuilder.AddAttribute(671, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, updateExceptionalDrivers));
                pageBuilder.AddAttribute(672, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, e => hideOpen_exceptionalDriver(false)));
                pageBuilder.AddAttribute(673, "ChildContent", (RenderFragment)RenderExceptionalDrivers);
                pageBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows the general fields first, then the deposit and overdraft as read-only fields. Then
        /// come the cards: self-employment only when accessWorkRuleChange returns true, the driver
        /// card always, the courier card only when Courier.IsAccess, and the bank card always. Last
        /// comes the signed documents button when any document exists.
        /// </summary>
        private void RenderAboutContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "about");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "p-2");

            builder.AddMarkupContent(9, "<div class=\"mt-2\">Название компании</div>");
            // Every RenderInput call binds one model field through a setter lambda and a matching
            // expression, inside its own region numbered from the given sequence.
            RenderInput(builder, 10, partnerModel.Name, v => partnerModel.Name = v, () => partnerModel.Name);

            builder.AddMarkupContent(15, "<div class=\"mt-2\">Интервал между транзакциями (в секудах)</div>");
            RenderInput(builder, 16, partnerModel.TransferInterval, v => partnerModel.TransferInterval = v, () => partnerModel.TransferInterval);

            builder.AddMarkupContent(21, "<div class=\"mt-2\">Снимать деньги после запроса (в минутах)</div>");
            RenderInput(builder, 22, partnerModel.AfterChargeForRequest, v => partnerModel.AfterChargeForRequest = v, () => partnerModel.AfterChargeForRequest);

            // Two-way binding to CheckSelfEmployment. The change is sent only by Save.
            builder.OpenComponent<Checkbox>(27);
            builder.AddAttribute(28, "Class", "mt-2");
            builder.AddAttribute(29, "Checked", partnerModel.CheckSelfEmployment);
            builder.AddAttribute(30, "CheckedChanged", EventCallback.Factory.Create<bool>(this, v => partnerModel.CheckSelfEmployment = v));
            builder.AddAttribute(31, "CheckedExpression", (Expression<Func<bool>>)(() => partnerModel.CheckSelfEmployment));
            builder.AddAttribute(32, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Проверка самозанятности")));
            builder.CloseComponent();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "mt-2 d-flex align-items-center");
            builder.AddMarkupContent(38, "<div>Депозит</div>");
            builder.OpenComponent<Button>(39);
            builder.AddAttribute(40, "class", "btn-add");
            builder.AddAttribute(41, "style", "height: 16px;font-size: 9px;padding: 0 6px;margin: 0 3px;text-align: center;");
            // Opens the wallet transactions modal and starts loading its rows.
            builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, showTransactions));
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(b => b.AddContent(0, "инфо")));
            builder.CloseComponent();
            builder.CloseElement();

            // Disabled display of the formatted balance. Its setter writes only the local string.
            RenderInput(builder, 46, partnerBalance, v => partnerBalance = v, () => partnerBalance, disabled: true);

            builder.AddMarkupContent(52, "<div class=\"mt-2\">Овердрафт</div>");
            RenderInput(builder, 53, overdraft, v => overdraft = v, () => overdraft, disabled: true);

            // Evaluated on every render, so SentryLogger.domain is set again each time this
            // content is drawn.
            if (accessWorkRuleChange())
                RenderSelfEmploymentCard(builder, 58);

            RenderDriverCard(builder, 124);

            if (partnerModel.Courier.IsAccess)
                RenderCourierCard(builder, 205);

            RenderBankCard(builder, 288);

            if (signedDocs.Count > 0)
            {
                builder.OpenElement(423, "div");
                builder.AddAttribute(424, "class", "btn-add");
                builder.AddAttribute(425, "style", "margin-top:6px; padding:6px; width:fit-content; cursor:pointer;");
                builder.AddAttribute(426, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, showContractsModal));
                builder.AddContent(428, "Подписанные документы");
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// When expanded, shows either the rule select and the notify toggle or the fetch error
        /// text. When collapsed, shows a summary of the chosen rule and the notify flag. Both
        /// states end with the button that opens the exceptional drivers dialog.
        /// </summary>
        private void RenderSelfEmploymentCard(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "border: 1px solid #00000030; border-radius: 16px;padding: 16px;margin-top: 16px;");
            RenderCardHeader(builder, 2, "Настройка условия работы", showSelfEmployment, showSelfEmploymentoClicked);

            if (showSelfEmployment)
            {
                if (string.IsNullOrEmpty(GetWorkRuleErrorMessage))
                {
                    builder.AddMarkupContent(3, "<div class=\"mt-2\">Изменить правило работы водителя при отмене самозанятости на</div>");
                    if (partnerModel.SelfEmployment == null)
                    {
                        // Different sequence numbers for the disabled and the bound select make
                        // the renderer treat them as separate components, not as one component
                        // with new attributes.
                        RenderWorkRuleSelect(builder, 4, workIdNotUsed, v => workIdNotUsed = v, () => workIdNotUsed, disabled: true);
                    }
                    else
                    {
                        RenderWorkRuleSelect(builder, 5, partnerModel.SelfEmployment.NotSelfEmployedWorkRuleId,
                            v => partnerModel.SelfEmployment.NotSelfEmployedWorkRuleId = v,
                            () => partnerModel.SelfEmployment.NotSelfEmployedWorkRuleId, disabled: false);
                    }

                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NotifyDriverWorkRuleChange()));
                    builder.AddAttribute(8, "style", "cursor:pointer; gap:4px; padding-top:8px;");
                    builder.AddContent(9, "Уведомить водителя/курьера об изменении правила работы в боте");
                    RenderCheckIcon(builder, 10, partnerModel.SelfEmployment != null && partnerModel.SelfEmployment.NotifyDriverWorkRuleChange);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(11, "h4");
                    builder.AddAttribute(12, "style", "color:red");
                    builder.AddContent(13, GetWorkRuleErrorMessage);
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(14, "div");
                builder.AddContent(15, "Изменить правило работы водителя на");
                if (partnerModel?.SelfEmployment == null || string.IsNullOrEmpty(partnerModel.SelfEmployment.NotSelfEmployedWorkRuleId))
                {
                    builder.AddMarkupContent(16, "<span> при отмене самозанятости </span> ");
                    builder.AddMarkupContent(17, "<span style=\"font-weight:600\">не выбран</span>");
                }
                else
                {
                    builder.OpenElement(18, "span");
                    builder.AddAttribute(19, "style", "font-weight:600");
                    // Looks up the rule name by Id in workRules. An Id not found there gives null,
                    // and the span is left empty.
                    builder.AddContent(20, workRules.FirstOrDefault(f => f.Id == partnerModel.SelfEmployment.NotSelfEmployedWorkRuleId)?.Name);
                    builder.CloseElement();
                    builder.AddContent(21, " ");
                    builder.AddMarkupContent(22, "<span> при отмене самозанятости </span>");
                }
                builder.CloseElement();

                builder.OpenElement(23, "div");
                builder.AddContent(24, "Уведомить водителя/курьера об изменении правила работы");
                RenderCheckIcon(builder, 25, partnerModel?.SelfEmployment != null && partnerModel.SelfEmployment.NotifyDriverWorkRuleChange);
                builder.CloseElement();
            }

            // Opens the dialog of drivers with their own work rules.
            builder.OpenComponent<Button>(26);
            builder.AddAttribute(27, "class", "btn-add mt-2");
            builder.AddAttribute(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => hideOpen_exceptionalDriver(true)));
            builder.AddAttribute(29, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Исключительные водители")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// When expanded, shows inputs for the minimum balance and the bonus percent, plus daily
        /// limits only when DailyAmountAccess is set. When collapsed, shows the same values as
        /// formatted text.
        /// </summary>
        private void RenderDriverCard(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "border: 1px solid #00000030; border-radius: 16px;padding: 16px;margin-top: 16px;");
            RenderCardHeader(builder, 2, "Водитель", showDriverInfo, showDriverInfoClicked);

            if (showDriverInfo)
            {
                builder.AddMarkupContent(3, "<div class=\"mt-2\">У водител должен быть баланс после списания средств</div>");
                RenderInput(builder, 4, partnerModel.Client.MinBalance, v => partnerModel.Client.MinBalance = v, () => partnerModel.Client.MinBalance);
                builder.AddMarkupContent(5, "<div class=\"mt-2\">Начисляйте бонус при каждом пополнении баланса(%)</div>");
                RenderPercentInput(builder, 6, partnerModel.Client.StockPercent, v => partnerModel.Client.StockPercent = v, () => partnerModel.Client.StockPercent);
                if (partnerModel.Client.DailyAmountAccess)
                {
                    builder.AddMarkupContent(7, "<div class=\"mt-2\">Дневной лимит(мин)</div>");
                    RenderLimitInput(builder, 8, partnerModel.Client.DailyAmountMin, v => partnerModel.Client.DailyAmountMin = v, () => partnerModel.Client.DailyAmountMin);
                    builder.AddMarkupContent(9, "<div class=\"mt-2\">Дневной лимит(мах)</div>");
                    RenderLimitInput(builder, 10, partnerModel.Client.DailyAmountMax, v => partnerModel.Client.DailyAmountMax = v, () => partnerModel.Client.DailyAmountMax);
                }
            }
            else
            {
                // "#,##0" prints 50000 as "50,000" in a culture with a comma separator, followed
                // by the currency suffix.
                RenderValueLine(builder, 11, "У клиента должен быть баланс после списания средств ", partnerModel.Client.MinBalance.ToString("#,##0"), " сум");
                RenderValueLine(builder, 12, "Начисляйте бонус при каждом пополнении баланса ", partnerModel.Client.StockPercent.ToString("#,##0"), " %");
                if (partnerModel.Client.DailyAmountAccess)
                {
                    RenderValueLine(builder, 13, "Дневной лимит(мин) ", partnerModel.Client.DailyAmountMin.ToString("#,##0"), " сум");
                    RenderValueLine(builder, 14, "Дневной лимит(мах) ", partnerModel.Client.DailyAmountMax.ToString("#,##0"), " сум");
                }
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Mirrors the driver card for the courier settings. The daily limits here are shown
        /// without any access flag.
        /// </summary>
        private void RenderCourierCard(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "border: 1px solid #00000030; border-radius: 16px;padding: 16px;margin-top: 16px;");
            RenderCardHeader(builder, 2, "Курьер", showCourierInfo, showCourierInfoClicked);

            if (showCourierInfo)
            {
                builder.AddMarkupContent(3, "<div class=\"mt-2\">У клиента должен быть баланс после списания средств</div>");
                RenderInput(builder, 4, partnerModel.Courier.MinBalance, v => partnerModel.Courier.MinBalance = v, () => partnerModel.Courier.MinBalance);
                builder.AddMarkupContent(5, "<div class=\"mt-2\">Начисляйте бонус при каждом пополнении баланса(%)</div>");
                RenderPercentInput(builder, 6, partnerModel.Courier.StockPercent, v => partnerModel.Courier.StockPercent = v, () => partnerModel.Courier.StockPercent);
                builder.AddMarkupContent(7, "<div class=\"mt-2\">Дневной лимит(мин)</div>");
                RenderLimitInput(builder, 8, partnerModel.Courier.DailyMinAmount, v => partnerModel.Courier.DailyMinAmount = v, () => partnerModel.Courier.DailyMinAmount);
                builder.AddMarkupContent(9, "<div class=\"mt-2\">Дневной лимит(мах)</div>");
                RenderLimitInput(builder, 10, partnerModel.Courier.DailyMaxAmount, v => partnerModel.Courier.DailyMaxAmount = v, () => partnerModel.Courier.DailyMaxAmount);
            }
            else
            {
                RenderValueLine(builder, 11, "У клиента должен быть баланс после списания средств ", partnerModel.Courier.MinBalance.ToString("#,##0"), " сум");
                RenderValueLine(builder, 12, "Начисляйте бонус при каждом пополнении баланса ", partnerModel.Courier.StockPercent.ToString("#,##0"), " %");
                RenderValueLine(builder, 13, "Дневной лимит(мин) ", partnerModel.Courier.DailyMinAmount.ToString("#,##0"), " сум");
                RenderValueLine(builder, 14, "Дневной лимит(мах) ", partnerModel.Courier.DailyMaxAmount.ToString("#,##0"), " сум");
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Only while BankData.Id is 0 are the partner's fields editable and the save button shown.
        /// Any other Id shows them as text. The four lines after the branch always show the second
        /// set of bank fields from BankData as text.
        /// </summary>
        private void RenderBankCard(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "border: 1px solid #00000030; border-radius: 16px;padding: 16px;margin-top: 16px;");
            builder.AddMarkupContent(2, "<div class=\"d-flex align-items-center\" style=\"font-size: 16px;font-weight: 700;\"><div>Реквизиты</div></div>");

            if (partnerModel.BankData.Id == 0)
            {
                builder.AddMarkupContent(3, "<div class=\"mt-2\">ИНН</div>");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "d-flex align-items-center");
                RenderInput(builder, 6, partnerModel.BankData.CompanyTin, v => partnerModel.BankData.CompanyTin = v, () => partnerModel.BankData.CompanyTin);
                builder.OpenComponent<Button>(7);
                builder.AddAttribute(8, "class", "btn-add");
                builder.AddAttribute(9, "style", "height: 32px;padding: 0 6px;margin: 0 3px;text-align: center;");
                // Fills name, MFO and account number from the TIN typed next to it.
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, loadCompanyInfo));
                builder.AddAttribute(11, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Проверить")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(12, "<div class=\"mt-2\">Наименование</div>");
                RenderInput(builder, 13, partnerModel.BankData.CompanyName, v => partnerModel.BankData.CompanyName = v, () => partnerModel.BankData.CompanyName);
                builder.AddMarkupContent(14, "<div class=\"mt-2\">МФО</div>");
                RenderInput(builder, 15, partnerModel.BankData.CompanyMFO, v => partnerModel.BankData.CompanyMFO = v, () => partnerModel.BankData.CompanyMFO);
                builder.AddMarkupContent(16, "<div class=\"mt-2\">Расчетный счет</div>");
                RenderInput(builder, 17, partnerModel.BankData.CompanyAccountNo, v => partnerModel.BankData.CompanyAccountNo = v, () => partnerModel.BankData.CompanyAccountNo);
                builder.AddMarkupContent(18, "<div class=\"mt-2\">Номер договора c Яндексом</div>");
                RenderInput(builder, 19, partnerModel.BankData.DocNumber, v => partnerModel.BankData.DocNumber = v, () => partnerModel.BankData.DocNumber);
                builder.AddMarkupContent(20, "<div class=\"mt-2\">Дата комиссионного договора</div>");

                // The date is a non-nullable DateTime and AllowClear is off, so the picker cannot
                // leave it empty.
                builder.OpenComponent<DatePicker<DateTime>>(21);
                builder.AddAttribute(22, "Picker", "date");
                builder.AddAttribute(23, "AllowClear", false);
                builder.AddAttribute(24, "Style", "width:100%");
                builder.AddAttribute(25, "Value", partnerModel.BankData.DocDate);
                builder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => partnerModel.BankData.DocDate = v));
                builder.AddAttribute(27, "ValueExpression", (Expression<Func<DateTime>>)(() => partnerModel.BankData.DocDate));
                builder.CloseComponent();
            }
            else
            {
                RenderValueLine(builder, 28, "Наименование: ", partnerModel.BankData.CompanyName);
                RenderValueLine(builder, 29, "ИНН: ", partnerModel.BankData.CompanyTin);
                RenderValueLine(builder, 30, "МФО: ", partnerModel.BankData.CompanyMFO);
                RenderValueLine(builder, 31, "Расчетный счет: ", partnerModel.BankData.CompanyAccountNo);

                builder.OpenElement(32, "div");
                builder.AddContent(33, "Договора: № ");
                builder.OpenElement(34, "span");
                builder.AddAttribute(35, "style", "font-weight:600");
                builder.AddContent(36, partnerModel.BankData.DocNumber);
                builder.AddContent(37, "  от ");
                // Printed as two-digit day, two-digit month and four-digit year, separated by
                // dots.
                builder.AddContent(38, partnerModel.BankData.DocDate.ToString("dd.MM.yyyy"));
                builder.CloseElement();
                builder.CloseElement();
            }

            RenderValueLine(builder, 39, "Наименование: ", partnerModel.BankData.YandexCompanyName, cssClass: "mt-2");
            RenderValueLine(builder, 40, "ИНН: ", partnerModel.BankData.YandexTin);
            RenderValueLine(builder, 41, "МФО: ", partnerModel.BankData.YandexMFO);
            RenderValueLine(builder, 42, "Расчетный счет: ", partnerModel.BankData.YandexAccountNo);

            if (partnerModel.BankData.Id == 0)
            {
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "d-flex justify-content-center mt-2");
                builder.OpenComponent<Button>(45);
                builder.AddAttribute(46, "class", "btn-add");
                builder.AddAttribute(47, "Style", "margin-left:16px;");
                builder.AddAttribute(48, "Icon", "save");
                builder.AddAttribute(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => SaveBank()));
                builder.AddAttribute(50, "ChildContent", (RenderFragment)(b =>
                {
                    b.AddContent(0, Strings.Save);
                    b.AddContent(1, " Реквизиты");
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Three rule columns, one per BalanceRuleType. Their outer sequences are spaced apart, and
        /// each column opens its own region.
        /// </summary>
        private void RenderBalanceRulesContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(430, "div");
            builder.AddAttribute(431, "class", "transactions");
            builder.OpenElement(433, "div");
            builder.AddAttribute(434, "class", "transactions-wrapper");
            RenderBalanceCategory(builder, 436, "Не меняет баланс", BalanceRuleType.none);
            RenderBalanceCategory(builder, 445, "Не списывать с баланса", BalanceRuleType.notCharge);
            RenderBalanceCategory(builder, 454, "Списать пополнение баланс", BalanceRuleType.charge);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Items is filtered again on every render from BalanceRuleList by type. AddClick opens the
        /// picker for this type, and Removed takes the rule out and refreshes the picker list.
        /// </summary>
        private void RenderBalanceCategory(RenderTreeBuilder builder, int sequence, string title, BalanceRuleType type)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "transactions-card col-sm-12");
            builder.OpenComponent<BalanceCatogoryComponent>(2);
            builder.AddAttribute(3, "Title", title);
            builder.AddAttribute(4, "Items", partnerModel.BalanceRuleList.Where(w => w.Type == type).ToList());
            builder.AddAttribute(5, "AddClick", new Action(() => showCategoryList(type)));
            builder.AddAttribute(6, "Removed", new Action<PartnerBalanceRuleModel>(i => removeItem(type, i)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Lists accessCategories. A row shows the ticked icon when its Id is in selectedRows, and
        /// a click on the row toggles it through ItemClicked.
        /// </summary>
        private void RenderCategoryList(RenderTreeBuilder builder)
        {
            builder.OpenElement(552, "div");
            builder.AddAttribute(553, "class", "row");
            builder.AddAttribute(554, "style", "height: 50vh;overflow-x: hidden;overflow-y: auto;");
            foreach (var item in accessCategories)
            {
                builder.OpenElement(556, "div");
                builder.AddAttribute(557, "class", "d-flex align-items-center");
                builder.AddAttribute(558, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ItemClicked(item)));
                if (selectedRows.Any(a => a.Id == item.Id))
                {
                    builder.OpenComponent<Icon>(560);
                    builder.AddAttribute(561, "Type", "check-circle");
                    builder.AddAttribute(562, "Theme", "twotone");
                    builder.AddAttribute(563, "TwotoneColor", "#fce000");
                    builder.AddAttribute(564, "Width", "24px");
                    builder.AddAttribute(565, "Height", "24px");
                    builder.CloseComponent();
                    builder.OpenElement(567, "div");
                    builder.AddAttribute(568, "style", "margin-left:16px; font-weight:700; cursor: context-menu;");
                    builder.AddContent(570, item.Name);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(571, "<div style=\"width:24px; height:24px; padding:2px;\"><div class=\"w-100 h-100\" style=\"border: 2px solid #6c757d; border-radius:50px;\"></div></div>");
                    builder.OpenElement(572, "div");
                    builder.AddAttribute(573, "style", "margin-left:16px;cursor: context-menu;");
                    builder.AddContent(575, item.Name);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// While _contractsLoading is true, only a spinner is shown. Otherwise each document gets a
        /// card with its sign date when present, owner and key serial number, plus a download link
        /// that points to the same relative path for every document.
        /// </summary>
        private void RenderSignedDocuments(RenderTreeBuilder builder)
        {
            builder.OpenElement(584, "div");
            builder.AddAttribute(585, "style", "display:flex; flex-direction:column; gap:12px; max-width:900px;");
            if (_contractsLoading)
            {
                builder.OpenComponent<Spin>(587);
                builder.AddAttribute(588, "Spinning", _contractsLoading);
                builder.CloseComponent();
            }
            else
            {
                foreach (var doc in signedDocs)
                {
                    builder.OpenElement(589, "div");
                    builder.AddAttribute(590, "style", "background-color:#FFF9E8; border-radius:10px; display:flex; flex-direction:column; gap:6px; padding:8px;");
                    builder.AddMarkupContent(592, "<span>Документ: <span style=\"font-weight:700\"> Пользовательское соглашение «Самозанятые и комитенты»</span></span>");
                    if (doc.SignDate.HasValue)
                        RenderDocumentLine(builder, 593, "Дата подписания: ", doc.SignDate.Value.ToString("dd.MM.yyyy"));
                    RenderDocumentLine(builder, 600, "Кем подписан: ", doc.Owner);
                    RenderDocumentLine(builder, 608, "Серийный номер ключа: ", doc.SignSerialNumber);
                    builder.CloseElement();

                    builder.OpenElement(616, "div");
                    builder.AddAttribute(617, "style", "width:100%; display:flex; justify-content:end;");
                    builder.OpenElement(619, "div");
                    builder.AddAttribute(620, "class", "btn-add");
                    builder.AddAttribute(621, "style", "width:fit-content; padding:6px 20px;");
                    builder.OpenElement(623, "a");
                    builder.AddAttribute(624, "href", "api/Terms/Download");
                    builder.AddAttribute(625, "style", "color:black");
                    builder.AddContent(627, "Скачать оферту");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Shared by the document cards: a label followed by a bold value inside its own region.
        /// </summary>
        private static void RenderDocumentLine(RenderTreeBuilder builder, int sequence, string label, string value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "span");
            builder.AddContent(1, label);
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "style", "font-weight:700");
            builder.AddContent(4, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shows every wallet row on one page: PageSize and Total are both the row count, and
        /// pagination is hidden.
        /// </summary>
        private void RenderWallets(RenderTreeBuilder builder)
        {
            builder.OpenElement(638, "div");
            builder.AddAttribute(639, "style", "height: 50vh; overflow-x: hidden;overflow-y: auto; margin:-24px;");
            builder.OpenComponent<Table<WalletModel>>(641);
            builder.AddAttribute(642, "DataSource", (IEnumerable<WalletModel>)wallets);
            builder.AddAttribute(643, "Bordered", true);
            builder.AddAttribute(644, "Loading", isWalletLoading);
            builder.AddAttribute(645, "Size", TableSize.Small);
            builder.AddAttribute(646, "HidePagination", true);
            builder.AddAttribute(647, "PageSize", wallets.Count());
            builder.AddAttribute(648, "Total", wallets.Count());
            builder.AddAttribute(649, "ChildContent", (RenderFragment<WalletModel>)(context => columnsBuilder =>
            {
                // The date uses the current culture's month abbreviation. The amount is printed
                // with grouping and two decimals.
                RenderPropertyColumn<WalletModel, DateTime>(columnsBuilder, 650, c => c.Date, "Дата",
                    b => b.AddContent(0, context.Date.ToString("dd MMM yyyy HH:mm:ss")));
                RenderPropertyColumn<WalletModel, decimal>(columnsBuilder, 656, c => c.AmountValue, "Сумма",
                    b => b.AddContent(0, context.AmountValue.ToString("#,##0.00")));
                RenderPropertyColumn<WalletModel, string>(columnsBuilder, 662, c => c.Note, "Инфо");
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// A search box above a paged table. Page index and page size changes both go to
        /// PageIndexChanged. Name, car number, phone and PINFL are read-only. Comment, the two rule
        /// selects and the ignore toggle call ExceptionalDriverChange.
        /// </summary>
        private void RenderExceptionalDrivers(RenderTreeBuilder builder)
        {
            builder.OpenElement(674, "div");
            builder.AddAttribute(675, "style", "display:flex; flex-direction:column; gap:15px;");

            builder.OpenElement(677, "div");
            builder.AddAttribute(678, "style", "padding-bottom:25px;");
            builder.OpenComponent<Search>(680);
            builder.AddAttribute(681, "Placeholder", Strings.SearchPlaceholder);
            builder.AddAttribute(682, "AutoComplete", false);
            builder.AddAttribute(683, "OnSearch", EventCallback.Factory.Create<string>(this, OnSearch));
            builder.AddAttribute(684, "Value", searchText);
            builder.AddAttribute(685, "ValueChanged", EventCallback.Factory.Create<string>(this, v => searchText = v));
            builder.AddAttribute(686, "ValueExpression", (Expression<Func<string>>)(() => searchText));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(688, "div");
            builder.AddAttribute(689, "style", "height: 50vh; overflow-x: hidden;overflow-y: auto; margin:-24px;");
            builder.OpenComponent<Table<ExceptionalDriverModel>>(691);
            builder.AddAttribute(692, "DataSource", (IEnumerable<ExceptionalDriverModel>)exceptionalDrivers);
            builder.AddAttribute(693, "Bordered", true);
            builder.AddAttribute(694, "Total", _total);
            builder.AddAttribute(695, "PageIndex", _pageIndex);
            builder.AddAttribute(696, "PageSize", _pageSize);
            builder.AddAttribute(697, "Loading", _exceptionalDriversLoading);
            builder.AddAttribute(698, "OnPageIndexChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageIndexChanged));
            builder.AddAttribute(699, "OnPageSizeChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageIndexChanged));
            builder.AddAttribute(700, "Size", TableSize.Small);
            builder.AddAttribute(701, "ChildContent", (RenderFragment<ExceptionalDriverModel>)(context => columnsBuilder =>
            {
                RenderPropertyColumn<ExceptionalDriverModel, string>(columnsBuilder, 702, c => c.FullName, "Имя");
                RenderPropertyColumn<ExceptionalDriverModel, string>(columnsBuilder, 706, c => c.CarNumber, "Номер автомобиля");
                RenderPropertyColumn<ExceptionalDriverModel, string>(columnsBuilder, 710, c => c.Phone, "Телефон");
                RenderPropertyColumn<ExceptionalDriverModel, string>(columnsBuilder, 714, c => c.Pinfl, "ПИНФЛ");
                RenderPropertyColumn<ExceptionalDriverModel, string>(columnsBuilder, 718, c => c.Comment, "Комментарий", b =>
                {
                    b.OpenComponent<Input<string>>(0);
                    b.AddAttribute(1, "Value", context.Comment);
                    // Every comment change calls ExceptionalDriverChange with the Comment type,
                    // which writes it to the row and may queue the row.
                    b.AddAttribute(2, "OnChange", EventCallback.Factory.Create<string>(this, e => ExceptionalDriverChange(context, e, null, ExceptionDrType.Comment)));
                    b.CloseComponent();
                });
                // c.Phone only gives the column a string property. The cell shows the rule select
                // from the fragment.
                RenderPropertyColumn<ExceptionalDriverModel, string>(columnsBuilder, 726, c => c.Phone, "Правило работы (отмена смз.)",
                    b => RenderDriverWorkRuleSelect(b, 0, context, context.CancelWorkRuleId, ExceptionDrType.WorkRuleCancel));
                RenderPropertyColumn<ExceptionalDriverModel, string>(columnsBuilder, 741, c => c.Phone, "Правило работы (регистр. смз.)",
                    b => RenderDriverWorkRuleSelect(b, 0, context, context.RegisterWorkRuleId, ExceptionDrType.WorkRuleRegister));
                RenderPropertyColumn<ExceptionalDriverModel, string>(columnsBuilder, 756, c => c.Phone, "Игнорировать", b =>
                {
                    b.OpenElement(0, "div");
                    b.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExceptionalDriverChange(context, "", null, ExceptionDrType.IgnoreWorkRule)));
                    b.AddAttribute(2, "style", "cursor:pointer; gap:4px; padding-top:8px;");
                    RenderCheckIcon(b, 3, context.IgnoreWorkRule);
                    b.CloseElement();
                });
            }));
            // The tuple carries page size, current page, total, CSS class and change callback, in
            // that order. The template passes each to Pagination and adds a custom class.
            builder.AddAttribute(766, "PaginationTemplate", (RenderFragment<(int, int, int, string, EventCallback<PaginationEventArgs>)>)(context => paginationBuilder =>
            {
                paginationBuilder.OpenComponent<Pagination>(767);
                paginationBuilder.AddAttribute(768, "Class", context.Item4 + " my-custom-pagination");
                paginationBuilder.AddAttribute(769, "Total", context.Item3);
                paginationBuilder.AddAttribute(770, "PageSize", context.Item1);
                paginationBuilder.AddAttribute(771, "Current", context.Item2);
                paginationBuilder.AddAttribute(772, "OnChange", EventCallback.Factory.Create<PaginationEventArgs>(this, context.Item5));
                paginationBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Draws nothing for a row with IgnoreWorkRule set, so ignored drivers have no rule
        /// selects. The select shows the row's value without two-way binding. A pick, or a clear
        /// that passes null, goes through ExceptionalDriverChange.
        /// </summary>
        private void RenderDriverWorkRuleSelect(RenderTreeBuilder builder, int sequence, ExceptionalDriverModel driver, string value, ExceptionDrType type)
        {
            if (driver.IgnoreWorkRule)
                return;

            builder.OpenRegion(sequence);
            builder.OpenComponent<Select<string, WorkRule>>(0);
            builder.AddAttribute(1, "DataSource", (IEnumerable<WorkRule>)workRules);
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "OnSelectedItemChanged", EventCallback.Factory.Create<WorkRule>(this, e => ExceptionalDriverChange(driver, "", e, type)));
            builder.AddAttribute(4, "LabelName", "Name");
            builder.AddAttribute(5, "ValueName", "Id");
            builder.AddAttribute(6, "EnableSearch", true);
            builder.AddAttribute(7, "AllowClear", true);
            builder.AddAttribute(8, "SuffixIcon", SelectSuffixIcon);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Two-way bound through ValueChanged and ValueExpression. Disabled is added only when
        /// true, and the skipped sequence number is allowed because later numbers still increase.
        /// </summary>
        private void RenderWorkRuleSelect(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue, Expression<Func<string>> valueExpression, bool disabled)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Select<string, WorkRule>>(0);
            builder.AddAttribute(1, "DataSource", (IEnumerable<WorkRule>)workRules);
            builder.AddAttribute(2, "ValueName", "Id");
            builder.AddAttribute(3, "EnableSearch", true);
            if (disabled)
                builder.AddAttribute(4, "Disabled", true);
            builder.AddAttribute(5, "AllowClear", true);
            builder.AddAttribute(6, "LabelName", "Name");
            builder.AddAttribute(7, "Value", value);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(9, "ValueExpression", valueExpression);
            builder.AddAttribute(10, "SuffixIcon", SelectSuffixIcon);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps one table column in its own region, so the fixed inner numbers can repeat for
        /// every column. ChildContent is added only when given, and the column's default cell is
        /// used otherwise.
        /// </summary>
        private void RenderPropertyColumn<TItem, TProperty>(RenderTreeBuilder builder, int sequence, Expression<Func<TItem, TProperty>> property, string title, RenderFragment childContent = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<PropertyColumn<TItem, TProperty>>(0);
            builder.AddAttribute(1, "Property", property);
            builder.AddAttribute(2, "Title", title);
            if (childContent != null)
                builder.AddAttribute(3, "ChildContent", childContent);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Title with a caret that points up when expanded. The caret's click calls the toggle
        /// passed in.
        /// </summary>
        private void RenderCardHeader(RenderTreeBuilder builder, int sequence, string title, bool expanded, Action toggle)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-content-between align-items-center");
            builder.AddAttribute(2, "style", "font-size: 16px;font-weight: 700;");
            builder.OpenElement(3, "div");
            builder.AddContent(4, title);
            builder.CloseElement();
            builder.OpenComponent<Icon>(5);
            builder.AddAttribute(6, "Width", "24");
            builder.AddAttribute(7, "Height", "24");
            builder.AddAttribute(8, "Type", expanded ? "caret-up" : "caret-down");
            builder.AddAttribute(9, "Theme", "outline");
            builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, toggle));
            builder.AddAttribute(11, "Style", "cursor:pointer;");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Generic input bound through a setter and an expression. The region lets many calls share
        /// inner numbers 0 to 4 under different outer sequences.
        /// </summary>
        private void RenderInput<TValue>(RenderTreeBuilder builder, int sequence, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression, bool disabled = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Input<TValue>>(0);
            if (disabled)
                builder.AddAttribute(1, "Disabled", true);
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Bound to an int between 0 and 100, with a default of 0. The formatter and parser add and
        /// strip the percent sign around the number.
        /// </summary>
        private void RenderPercentInput(RenderTreeBuilder builder, int sequence, int value, Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<InputNumber<int>>(0);
            // FormatPercent turns 15 into "15%", and ParsePercent turns "15%" back into "15".
            builder.AddAttribute(1, "Formatter", new Func<int, string>(FormatPercent));
            builder.AddAttribute(2, "Parser", new Func<string, string>(ParsePercent));
            builder.AddAttribute(3, "DefaultValue", 0);
            builder.AddAttribute(4, "Min", 0);
            builder.AddAttribute(5, "Max", 100);
            builder.AddAttribute(6, "Style", "width: 100%;");
            builder.AddAttribute(7, "Value", value);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(9, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Integer input with a floor of 0 and no upper bound.
        /// </summary>
        private void RenderLimitInput(RenderTreeBuilder builder, int sequence, int value, Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<InputNumber<int>>(0);
            builder.AddAttribute(1, "Min", 0);
            builder.AddAttribute(2, "Style", "width:100%;");
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// A label, then the value in bold, then an optional suffix. A null class or suffix is left
        /// out.
        /// </summary>
        private static void RenderValueLine(RenderTreeBuilder builder, int sequence, string label, string value, string suffix = null, string cssClass = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            if (cssClass != null)
                builder.AddAttribute(1, "class", cssClass);
            builder.AddContent(2, label);
            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "style", "font-weight:600");
            builder.AddContent(5, value);
            builder.CloseElement();
            if (suffix != null)
                builder.AddContent(6, suffix);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The two icons use different sequence numbers, so flipping the state replaces the
        /// component instead of updating it.
        /// </summary>
        private static void RenderCheckIcon(RenderTreeBuilder builder, int sequence, bool isChecked)
        {
            builder.OpenRegion(sequence);
            if (isChecked)
            {
                builder.OpenComponent<IconCheckFilled>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<IconCheck>(1);
                builder.CloseComponent();
            }
            builder.CloseRegion();
        }

        #endregion

        /// <summary>
        /// Selects which field ExceptionalDriverChange changes on a row, and whether that change
        /// always queues the row.
        /// </summary>
        private enum ExceptionDrType { Comment, WorkRuleCancel, WorkRuleRegister, IgnoreWorkRule }
}
