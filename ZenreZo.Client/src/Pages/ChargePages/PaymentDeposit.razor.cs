/*
 * Blazor page, limited to the fill_deposite role, that tops up a partner's deposit from a bank
 * card in two steps. On load it fetches partner info and the partner's balance. Card number and
 * expiry inputs run a local format check on every change. The deposit button checks the card to
 * get its holder, phone and token, then creates a deposit request whose id is kept in invoiceId.
 * The view then switches to an SMS-code input, and confirm sends that code with invoiceId; on
 * success it refreshes the balance and user data and clears the form.
 */
using System.Linq.Expressions;
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Services;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Charges;
using ZenreZo.Library.Models.ApiModels.TalnorenPartners;
using ZenreZo.Library.Models.ApiModels.Partners;

namespace ZenreZo.Client.Pages.ChargePages
{
    /// <summary>
    /// Access is restricted by role here, and the rendered content is also wrapped in RoleDirector
    /// with the same fill_deposite role.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "fill_deposite")]
    [Route("/payment_deposit")]
    public class PaymentDeposit : BaseRazorComponent
    {
        #region Parameters

        [Inject] private ZenreZo.Client.Services.AppApi.DriverApi.CardApiService cardApi { get; set; }
        [Inject] private ZenreZo.Client.Services.AppApi.DriverApi.ChargeApiService chargeApi { get; set; }
        [Inject] private ZenreZo.Client.Services.TalnorenApi.TalnorenApiService talnorenApi { get; set; }
        [Inject] private ZenreZo.Client.Services.AppApi.PartnerApi.PartnerApiService partnerApi { get; set; }

        [Inject] private MessageService _message { get; set; }
        [Inject] private ModalService _modalService { get; set; }

        
        /// <summary>
        /// Replaced in OnInitializedAsync by the API data, or by a fresh instance when the response
        /// has no data, so it never becomes null there.
        /// </summary>
        PartnerInfoModel partnerModel = new PartnerInfoModel();
        /// <summary>
        /// Drives the loader overlay in BuildRenderTree, which is drawn only while this is Waiting.
        /// </summary>
        private ChargeState chargeState;
        /// <summary>
        /// Set by updatePartnerData; falls back to 0 when the response or its Data is null.
        /// </summary>
        private long partnerBalance;
        private long overdraft;

        string smsCodeConfirm { get; set; }
        /// <summary>
        /// Switches the view from the deposit button to the code-entry block. It becomes true only
        /// after FillDepositCreate succeeds and returns to false only after a successful confirm.
        /// </summary>
        private bool isSendForConfirm = false;

        /// <summary>
        /// Holds the masked phone from getConfirmPhoneFormat, shown in the code-entry prompt.
        /// </summary>
        string confirmPhone = "";
        /// <summary>
        /// Id of the created deposit request, sent back with the SMS code in confirm. Empty when
        /// the create response carries no id.
        /// </summary>
        string invoiceId = "";
        #endregion
        #region Layout

        /// <summary>
        /// The render tree is built by hand, so each sequence number must stay fixed for its source
        /// position, or diffing between renders will mismatch elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RoleDirector>(0);
            builder.AddAttribute(1, "Role", RoleEnums.fill_deposite);
            // The whole form is passed as the Page fragment to RoleDirector, which decides whether
            // to show it.
            builder.AddAttribute(2, "Page", (RenderFragment)(page =>
            {
                page.OpenElement(3, "div");
                page.AddAttribute(4, "class", "o-card");
                page.AddAttribute(5, "style", "    min-height: 400px;    max-width: 500px;    padding: 25px;    margin-left: auto;    margin-right: auto;");
                page.OpenElement(6, "div");

                page.AddMarkupContent(7, "<div class=\"mt-3\">Номер карты</div>");
                page.OpenComponent<Input<string>>(8);
                page.AddAttribute(9, "Value", Cardnumber);
                // Assigning through the Cardnumber property, not the field, is what triggers
                // getCardOwner on every edit.
                page.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Cardnumber = value; }));
                page.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => Cardnumber));
                page.CloseComponent();

                page.AddMarkupContent(13, "<div class=\"mt-3\">Срок действия карты</div>");
                page.OpenComponent<Input<string>>(14);
                page.AddAttribute(15, "Placeholder", "мм/гг");
                page.AddAttribute(16, "Value", ValidateDate);
                page.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { ValidateDate = value; }));
                page.AddAttribute(18, "ValueExpression", (Expression<Func<string>>)(() => ValidateDate));
                page.CloseComponent();

                page.OpenElement(20, "div");
                page.AddAttribute(21, "class", "mt-1");
                page.AddContent(22, CardOwner);
                page.CloseElement();

                page.OpenElement(24, "div");
                page.AddAttribute(25, "class", "mt-3");
                // Formatted with grouping separators from the current culture; for example,
                // 1500000 prints as 1,500,000 when the separator is a comma.
                page.AddContent(26, partnerBalance.ToString("#,##0.##"));
                page.AddMarkupContent(27, " сум");
                page.CloseElement();

                page.OpenComponent<InputNumber<decimal>>(29);
                // The input keeps the amount between 1,000 and 10,000,000.
                page.AddAttribute(30, "Min", 1000m);
                page.AddAttribute(31, "Max", 10000000m);
                page.AddAttribute(32, "Style", "width:100%");
                page.AddAttribute(33, "Value", Amount);
                page.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { Amount = value; }));
                page.AddAttribute(35, "ValueExpression", (Expression<Func<decimal>>)(() => Amount));
                page.CloseComponent();

                page.OpenElement(37, "div");
                page.AddAttribute(38, "class", "d-flex justify-content-center mt-3 flex-column");
                // Until a deposit request is created only the send button shows; afterwards the
                // code prompt, code input and confirm button replace it.
                if (!isSendForConfirm)
                {
                    page.OpenComponent<Button>(39);
                    page.AddAttribute(40, "class", "btn-add");
                    page.AddAttribute(41, "Icon", "dollar");
                    page.AddAttribute(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => sendCharge()));
                    page.AddAttribute(43, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(44, "Пополнение депозита")));
                    page.CloseComponent();
                }
                else
                {
                    page.OpenElement(45, "div");
                    page.AddMarkupContent(46, "Код подтверждения отправлен на номер ");
                    page.AddContent(47, confirmPhone);
                    page.AddMarkupContent(48, ". Введите код подтверждения.");
                    page.CloseElement();

                    page.OpenComponent<Input<string>>(50);
                    page.AddAttribute(51, "Value", smsCodeConfirm);
                    page.AddAttribute(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { smsCodeConfirm = value; }));
                    page.AddAttribute(53, "ValueExpression", (Expression<Func<string>>)(() => smsCodeConfirm));
                    page.CloseComponent();

                    page.OpenComponent<Button>(54);
                    page.AddAttribute(55, "class", "btn-add mt-3");
                    page.AddAttribute(56, "Icon", "dollar");
                    // confirm is async void and is wrapped in a plain lambda, so the event
                    // callback does not wait for it; confirm re-renders itself when it finishes.
                    page.AddAttribute(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => { confirm(); }));
                    page.AddAttribute(58, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(59, "Подтвердить Код")));
                    page.CloseComponent();
                }
                page.CloseElement();

                page.CloseElement();
                // The overlay is added inside the outer card div, before its final CloseElement.
                if (chargeState == ChargeState.Waiting)
                {
                    page.AddMarkupContent(60, "<div class=\"loader-background\"><div class=\"loader\"></div></div>");
                }
                page.CloseElement();
            }));
            builder.CloseComponent();
        }

        #endregion
        #region Lifecycle

        protected override async Task OnInitializedAsync()
        {

            // If this call fails, a notice is shown and partnerBalance stays 0, because
            // updatePartnerData is never called.
            var result = await partnerApi.Get();

            if (result.IsSuccess)
            {
                partnerModel = result.Data ?? new PartnerInfoModel();

                await updatePartnerData();

            }
            else
            {
                Notice.Show(result.Message, "", NotificationType.Error);
            }

        }

        private async Task updatePartnerData()
        {
            // Fills partnerBalance and overdraft from the talnoren API, using 0 for either value
            // when the result or its Data is missing.
            BaseResponse<PartnerInfo>? talnoRenResult = await talnorenApi.PartnerBalance();

            partnerBalance = talnoRenResult?.Data?.Balance ?? 0;
            overdraft = talnoRenResult?.Data?.Overdraft ?? 0;
        }

        #endregion
        #region Main Method

        private async Task sendCharge()
        {
            // The local format check runs first, so malformed input never reaches the card-check
            // API.
            if (isCorrectBankCardData())
            {
                try
                {
                    // Spaces are removed from the card number, and the expiry is sent as the first
                    // day of its month.
                    var cardCheck = await talnorenApi.Check(_cardnumber.Replace(" ", ""), getValidateDate());

                    if (cardCheck.IsSuccess && cardCheck.Data != null)
                    {
                        CardOwner = cardCheck.Data.HolderName;
                        confirmPhone = getConfirmPhoneFormat(cardCheck.Data.Phone);
                        // Amount is cast to int, which truncates any fraction: 1500.75 is sent as
                        // 1500. The token from the card check is passed on.
                        var result = await chargeApi.FillDepositCreate(new FillDepositCreateRequest
                        {
                            CardNumber = _cardnumber.Replace(" ", ""),
                            ExpireDate = getValidateDate(),
                            Amount = (int)Amount,
                            Token = cardCheck.Data.Token
                        });

                        if (result.IsSuccess)
                        {
                            isSendForConfirm = true;
                            invoiceId = result.Data?.Id ?? "";
                        }
                        else
                        {
                            Notice.Show(result.Message, "", NotificationType.Error);
                        }
                        // Re-renders so that the holder name, and the code prompt on success,
                        // appear.
                        StateHasChanged();
                    }
                    else
                    {
                        Notice.Show(cardCheck.Message, "", NotificationType.Error);
                    }
                }
                catch(Exception error)
                {
                    // On an exception, isSendForConfirm stays false, so the user can press the
                    // deposit button again.
                    SentryLogger.Error(error, nameof(sendCharge));
                    _message.Error(error.Message);
                }

            }
            else
            {
                _message.Warn("Укажите карту данные");
            }


        }

        /// <summary>
        /// Exceptions are caught inside, which matters because an async void method cannot pass
        /// them to a caller.
        /// </summary>
        private async void confirm()
        {
            try
            {
                // Only the entered code and invoiceId are sent; the card data is not repeated.
                var confirmResult = await chargeApi.FillDepositConfirm(new FillDepositConfirmResponse()
                {
                    Confirm = smsCodeConfirm,
                    Id = invoiceId
                });

                if (confirmResult.IsSuccess)
                {
                    // The loader is shown before the success message and the two refreshes are
                    // awaited, so it stays visible while they run.
                    chargeState = ChargeState.Waiting;
                    StateHasChanged();
                    await _message.Success("Деньги успешно попали");
                    await updatePartnerData();
                    await UpdateUserData();

                    invoiceId = "";
                    chargeState = ChargeState.None;
                    smsCodeConfirm = "";
                    // Setting Cardnumber through its property runs getCardOwner, which clears
                    // CardOwner because the empty number fails the check; _validateDate is cleared
                    // directly, so its setter is not run.
                    Cardnumber = "";
                    _validateDate = null;
                    isSendForConfirm = false;
                    Amount = 0;

                }
                else
                {
                    Notice.Show(confirmResult.Message, "", NotificationType.Error);
                }
            }
            catch (Exception error)
            {
                await _message.Error(error.Message);
                SentryLogger.Error(error, nameof(confirm));
                // Error hides the loader, and isSendForConfirm is left as it was, so the code
                // prompt stays on screen.
                chargeState = ChargeState.Error;
            }
            // Needed because the event callback returned before this method finished.
            StateHasChanged();
        }

        #endregion

        #region Common Method

        /// <summary>
        /// Fired without awaiting from both input setters. It waits 50 ms, then re-renders through
        /// InvokeAsync. It clears CardOwner only when the data is invalid; valid data keeps the
        /// name from the last card check.
        /// </summary>
        async void getCardOwner()
        {
            await Task.Delay(50);

            if (isCorrectBankCardData())
            {
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                CardOwner = "";
                
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Keeps only the last four characters, so "998901234567" becomes "***4567". A null value,
        /// or one of four characters or fewer, gives "***".
        /// </summary>
        string getConfirmPhoneFormat(string value)
        {
            if (!string.IsNullOrEmpty(value) && value.Length > 4)
            {
                return "***" + value.Substring(value.Length - 4, 4);
            }

            return "***";
        }
        /// <summary>
        /// The number must parse to a 16-digit long after removing spaces. A parse failure leaves
        /// 0, and a leading zero is lost in parsing, so either case fails. The expiry must be MMYY
        /// after removing "/", with a month from 1 to 12. For example, "12/27" gives month 12 and
        /// year 2027. Only the year is compared with today's, so any month of the current year
        /// passes.
        /// </summary>
        bool isCorrectBankCardData()
        {


            long cardNumber = 0;
            if (!string.IsNullOrEmpty(_cardnumber))
            {
                long.TryParse(_cardnumber.Replace(" ", ""), out cardNumber);
            }

            if (cardNumber.ToString().Length == 16 && !string.IsNullOrEmpty(_validateDate))
            {
                var validateNumber = _validateDate.Replace("/", "");
                int expireMonth = 0;
                int expireYears = 0;

                if (validateNumber.Length == 4 &&
                    int.TryParse(validateNumber.Substring(0, 2), out expireMonth) &&
                    int.TryParse(validateNumber.Substring(2, 2), out expireYears) &&
                    expireMonth > 0 &&
                    expireMonth < 13)
                {
                    if (2000 + expireYears >= DateTime.Today.Year) // карта еще действует
                        return true;
                }
            }

            return false;
        }

        string getValidateFormat()
        {
            string result = _validateDate.Replace("/", "");

            // Turns "12/27" into "2712", year digits before month digits.
            return result.Substring(2, 2) + result.Substring(0, 2);
        }

        /// <summary>
        /// Expects at least four characters after removing "/", which sendCharge ensures by
        /// checking isCorrectBankCardData first. "12/27" gives year 2027, month 12, day 1.
        /// </summary>
        DateTime getValidateDate()
        {
            string result = _validateDate.Replace("/", "");
            int expireMonth = 0;
            int.TryParse(result.Substring(0, 2), out expireMonth);

            int expireYears = 0;
            int.TryParse(result.Substring(2, 2), out expireYears);

            return new DateTime(2000 + expireYears, expireMonth, 1);
        }

        #endregion

        private string _validateDate;
        /// <summary>
        /// Each set runs getCardOwner.
        /// </summary>
        string ValidateDate
        {
            get => _validateDate;
            set
            {
                // A cleared field clears the date, and the validity check runs.
                _validateDate = value;
                getCardOwner();
            }
        }

        private string _cardnumber;
        /// <summary>
        /// Each edit runs getCardOwner, so CardOwner is cleared as soon as the number stops
        /// matching the 16-digit rule.
        /// </summary>
        string Cardnumber
        {
            get { return _cardnumber; }
            set
            {
                _cardnumber = value;
                getCardOwner();

            }
        }

        /// <summary>
        /// Set from HolderName by a successful card check and shown under the expiry field.
        /// </summary>
        string CardOwner { get; set; }
        decimal Amount { get; set; }

        /// <summary>
        /// Only None, Waiting and Error are assigned in this page.
        /// </summary>
        private enum ChargeState
        {
            None = 0,
            Waiting = 1,
            Success = 2,
            Error = 3
        }

    }
}
