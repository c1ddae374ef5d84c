/*
 * Lets a user with the chargeFromDriverDeposit role find a driver, see that driver's balance and
 * bank cards, and withdraw money from the balance to a card. A search fills driver_profiles, a row
 * click sets selectedProfile and loads its cards, and the withdraw button opens a modal where a
 * card and an amount are entered. Setting the card number or expiry starts a card-holder lookup.
 * Confirming checks the card again, sends the charge in the background, then reloads the drivers
 * so the balance is fresh. The markup is built by hand in BuildRenderTree and the Render methods,
 * which all read the same page fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AntDesign;
using AntDesign.TableModels;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using OneOf;
using ZenreZo.Client.Components.Icons;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Pages.Setting.Companents;
using ZenreZo.Client.Resources.Words;
using ZenreZo.Client.Services.AppApi.DriverApi;
using ZenreZo.Client.Services.FleetApi;
using ZenreZo.Client.Services.TalnorenApi;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Cards;
using ZenreZo.Library.Models.ApiModels.Charges;
using ZenreZo.Library.Models.ApiModels.Fleets;
using ZenreZo.Library.Models.ApiModels.TalnorenPartners;


namespace ZenreZo.Client.Pages.ChargePages
{
    [Authorize(Roles = "chargeFromDriverDeposit")]
    [Route("/transfer")]
    public class TransferPage : BaseRazorComponent
    {
        [Inject]
        private FleetApiService fleetApi { get; set; }
        [Inject]
        private TalnorenApiService talnorenApi { get; set; }

        [Inject]
        private ChargeApiService chargeApi { get; set; }
        [Inject]
        private CardApiService cardApi { get; set; }

        private string searchText { get; set; }
        /// <summary>
        /// Bound to both Enter and the search button. Empty text clears the list without calling
        /// the API. A null Data from the API also becomes an empty list, so the table never gets
        /// null.
        /// </summary>
        private async void onSearch()
        {
            if (string.IsNullOrEmpty(searchText))
            {
	            driver_profiles = new List<DriverInfo>();
            }
			else
			{
				var data = await fleetApi.Drivers(searchText);
				driver_profiles = data.Data ?? new List<DriverInfo>();
			}
            StateHasChanged();
        }
		List<DriverInfo> driver_profiles { get; set; } = new List<DriverInfo>();
		private DriverInfo selectedProfile;
		/// <summary>
		/// Runs on a row click in either table. fromMoblie is true only for the mobile table, where
		/// the search panel is then hidden so the driver card fills the screen. The driver's cards
		/// load after the selection is set, so the first render after the click can show the
		/// profile with the previous driver's cards.
		/// </summary>
		private async void focusedRowChanged(DriverInfo profile, bool fromMoblie = false)
		{
			this.selectedProfile = profile;
			this.hideSearch = fromMoblie;

			var data = await cardApi.List(profile.DriverId);
			this.cards = data.Data ?? new List<BankCard>();
			
			StateHasChanged();
		}

		/// <summary>
		/// Undoes a mobile row click: the search panel shows again and the driver panel closes.
		/// </summary>
		private void backToSearch()
		{
			hideSearch = false;
			selectedProfile = null;
			StateHasChanged();
		}
		
		
		
		
	    [Inject]
	    private MessageService _message { get; set; }
	    [Inject]
	    private ModalService _modalService { get; set; }
		private bool _visible = false;
		/// <summary>
		/// Waiting shows the loader in the modal and hides its confirm button. The other states
		/// show the form as normal.
		/// </summary>
		ChargeState chargeState = ChargeState.None;
		enum ChargeState
		{
			None,
			Waiting,
			Success,
			Error
		}
		private bool hideSearch = false;

		/// <summary>
		/// Resets the form to the minimum amount of 1000 before the modal opens. Each card-field
		/// assignment goes through a property setter and starts its own holder lookup. With exactly
		/// one saved card, cardSelected fills that card in and renders, so the early return skips a
		/// second render.
		/// </summary>
		private void showModal()
		{
			_visible = true;
			Amount = 1000;
			Cardnumber = "";
			Validate = null;
			CardOwner = "";

			if (cards.Count() == 1)
			{
				cardSelected(cards.First());
				return;
			}

			this.StateHasChanged();
		}

		private bool isLoadingCharge = false;
		/// <summary>
		/// Called from both the modal's OnOk and the footer button. The card check is repeated
		/// here, not taken from the last lookup, so the holder name and validity match the exact
		/// number being charged.
		/// </summary>
		private async Task HandleOk(MouseEventArgs e)
		{
			if(this.isCorrectBankCardData())
			{
				try
				{
					_validate ??= DateTime.MinValue;

					if(_validate != null)
					{
						// isLoadingCharge blocks a second click while the check or the charge is
						// in progress. It is cleared on every exit path: check failure, exception,
						// or sendCharge finishing.
						if(isLoadingCharge)
						{
							return;
						}
						isLoadingCharge = true;
						var dataResult = await talnorenApi.Check(
								_cardnumber.Replace(" ",""),
								_validate.Value);


						if (dataResult.IsSuccess)
						{
							CardData cardInfo = dataResult.Data ?? new CardData();
							CardOwner = cardInfo.HolderName;

							// Spaces are stripped so the number matches the digits-only form
							// checked above. The decimal Amount is cast to int, which drops any
							// fraction: 1500.75 is sent as 1500.
							var request = new CreateChargeRequest
							{
								Amount = (int)Amount,
								CardNumber = _cardnumber.Replace(" ",""),
								CardValidate = _validate.Value,
								CarNumber = selectedProfile.CarNumber,
								DriverId = selectedProfile.DriverId,
								DriverName = selectedProfile.FullName,
								UserId = 0, 
							};

							
							chargeState = ChargeState.Waiting;
							StateHasChanged();

							// Not awaited, so HandleOk returns at once and the Waiting render
							// stays on screen. sendCharge does its own closing render through
							// InvokeAsync.
							Task.Run(async () =>
							{
								await sendCharge(request);
							});
						}
						else
						{
							isLoadingCharge = false;
							Notice.Show(dataResult.Message, "", NotificationType.Error);
						}
					}
				}
				catch(Exception ex)
				{
					isLoadingCharge = false;
					_message.Error(ex.Message);
					Services.SentryLogger.Error(ex,nameof(TransferPage) +"." + nameof(HandleOk));
				}
			}
			else
			{
				_message.Warn("Укажите карту данные");
			}

		}



		private void HandleCancel(MouseEventArgs e)
		{
			_visible = false;
			StateHasChanged();
		}

		/// <summary>
		/// Also runs when the card select is cleared: card is then null, leaving an empty number
		/// and no expiry. Each assignment starts a holder lookup through its setter.
		/// </summary>
		private void cardSelected(BankCard card)
		{
			Cardnumber = card?.Number ?? "";
			Validate = card?.ExpireDate;

			StateHasChanged();
		}

		/// <summary>
		/// Started without await from the Cardnumber and Validate setters. After a 50 ms wait it
		/// reads whatever both fields hold at that moment. cardSelected sets them one after the
		/// other, so that produces two lookups over the same final values. A valid number fills
		/// CardOwner; otherwise the owner line is blanked.
		/// </summary>
		private async void getCardOwner()
		{
			await Task.Delay(50);

			if (this.isCorrectBankCardData())
			{
				try
				{
					_validate ??= DateTime.MinValue;

					var dataResult = await talnorenApi.Check(_cardnumber.Replace(" ", ""), _validate.Value);

					if(dataResult.IsSuccess)
					{
						CardData cardInfo = dataResult.Data ?? new CardData();
						CardOwner = cardInfo.HolderName;
						// Renders through InvokeAsync because this method runs detached from the
						// event that set the field.
						await InvokeAsync(this.StateHasChanged);
					}
					else
					{
						Notice.Show(dataResult.Message, "", NotificationType.Error);
					}
				}
				catch (Exception ex)
				{
					Services.SentryLogger.Error(ex, nameof(TransferPage) + "." + nameof(getCardOwner));
				}
			}
			else
			{
				CardOwner = "";
				await InvokeAsync(this.StateHasChanged);
			}

			
		}

		/// <summary>
		/// A number counts as valid when its digits, with spaces removed, parse to a 16-digit long.
		/// For example, "8600 1234 5678 9012" becomes 8600123456789012, which has 16 digits. Text
		/// that does not parse leaves 0, whose length is 1, so it fails.
		/// </summary>
		private bool isCorrectBankCardData()
		{
			long cardNumber = 0;

			if (!string.IsNullOrEmpty(_cardnumber))
				long.TryParse(_cardnumber.Replace(" ", ""), out cardNumber);

			if (cardNumber.ToString().Length == 16)
				return true;
			else
				return false;
		}

		private string ValidateDate
		{
			get { return _validateDate; }
			set
			{
				if(string.IsNullOrEmpty(value))
				{
					_validateDate = value;
				}
				getCardOwner();
			}
		}
		private string _validateDate;

		/// <summary>
		/// Every write, from the input box or from code, starts a holder lookup.
		/// </summary>
		private string Cardnumber
		{
			get { return _cardnumber; }
			set 
			{
				_cardnumber = value;
				getCardOwner();
			}
		}
		private string _cardnumber;

		/// <summary>
		/// Like Cardnumber, every write starts a holder lookup. A null expiry is replaced with
		/// DateTime.MinValue before the check call.
		/// </summary>
		private DateTime? Validate
		{
			get { return _validate; }
			set 
			{
				_validate = value;
				getCardOwner();
			}
		}
		private DateTime? _validate = DateTime.MinValue;

		private string CardOwner { get; set; }

		private List<BankCard> cards = new List<BankCard>();
		private decimal Amount { get; set; }

		/// <summary>
		/// Runs off the event handler, so it renders through InvokeAsync. Whatever the result, it
		/// ends the Waiting state, closes the modal, releases the double-submit guard and then
		/// reloads the drivers.
		/// </summary>
		private async Task sendCharge(CreateChargeRequest request)
		{
			var result = new BaseResponse<string>();
			try
			{
				result = await chargeApi.Charge(request);
			}
			catch (Exception ex)
			{
				// A thrown charge (a network failure, say) is refused with its message like a failed one.
				result.Message = ex.Message;
			}

			if (result.IsSuccess)
				Notice.Success("Деньги успешно сняли");
			else
				Notice.Error(new Exception(result.Message));

			chargeState = ChargeState.Success;
			_visible = false;
			isLoadingCharge = false;
			await InvokeAsync(this.StateHasChanged);
			// Comes after the render, so the modal has already closed when the refreshed balance
			// arrives.
			LoadData();
		}

		// Reloads the found drivers after a charge, so the selected driver shows the new balance.
		protected override async void LoadData()
		{
			if (selectedProfile == null)
				return;
			try
			{
				var data = await fleetApi.Drivers(searchText);
				driver_profiles = data.Data ?? new List<DriverInfo>();
				// The driver is found again by DriverId in the new list so the panel shows the new
				// Balance. If the driver no longer matches the search, the old object is kept and
				// the panel stays open.
				selectedProfile = driver_profiles.FirstOrDefault(d => d.DriverId == selectedProfile.DriverId) ?? selectedProfile;
				await InvokeAsync(this.StateHasChanged);
			}
			catch (Exception ex)
			{
				// A failed reload (the network gone after a charge, say) is shown, not thrown out of async void.
				Notice.Error(ex);
			}
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// The page is handed to RoleDirector as a fragment together with the required role.
			builder.OpenComponent<RoleDirector>(0);
			builder.AddAttribute(1, "Role", RoleEnums.ChargeFromDriverDeposit);
			builder.AddAttribute(2, "Page", (RenderFragment)RenderPage);
			builder.CloseComponent();
		}

		private void RenderPage(RenderTreeBuilder builder)
		{
			// Without userData only the modal is emitted, and it is hidden unless _visible is set.
			if (userData != null)
			{
				builder.OpenElement(0, "div");
				builder.AddAttribute(1, "class", "row");
				builder.AddAttribute(2, "style", "gap:10px;");

				if (!hideSearch)
				{
					builder.OpenElement(3, "div");
					builder.AddAttribute(4, "class", "flexer");
					builder.OpenElement(5, "div");
					builder.AddAttribute(6, "class", "o-card d-flex");
					builder.AddAttribute(7, "style", "height: calc(100vh - 140px); flex-direction: column;padding: 0px 0px 15px 0px");

					builder.OpenElement(8, "div");
					builder.AddAttribute(9, "class", "p-3");
					builder.OpenComponent<Search>(10);
					builder.AddAttribute(11, "Placeholder", Strings.SearchPlaceholder);
					builder.AddAttribute(12, "AutoComplete", false);
					// Enter and the search button both run the same search. ValueChanged keeps
					// searchText in step on each edit, and LoadData reuses that text for its
					// reload.
					builder.AddAttribute(13, "OnPressEnter", EventCallback.Factory.Create<KeyboardEventArgs>(this, _ => onSearch()));
					builder.AddAttribute(14, "OnSearch", EventCallback.Factory.Create<string>(this, onSearch));
					builder.AddAttribute(15, "Value", searchText);
					builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => searchText = value));
					builder.AddAttribute(17, "ValueExpression", (Expression<Func<string>>)(() => searchText));
					builder.CloseComponent();
					builder.CloseElement();

					// Each table gets its own region because RenderDriverTable reuses sequence
					// numbers 0 to 13. Without regions the two tables' numbers would collide in
					// the diff.
					builder.OpenRegion(18);
					RenderDriverTable(builder, "pc-visible", false);
					builder.CloseRegion();

					builder.OpenRegion(19);
					RenderDriverTable(builder, "mobile-visible", true);
					builder.CloseRegion();

					builder.CloseElement();
					builder.CloseElement();
				}

				if (selectedProfile != null)
				{
					builder.OpenElement(20, "div");
					builder.AddAttribute(21, "style", "flex:1; ");
					builder.OpenElement(22, "div");
					builder.AddAttribute(23, "class", "o-card paddinger");

					builder.OpenElement(24, "div");
					builder.AddAttribute(25, "class", "mobile-visible");
					builder.AddAttribute(26, "style", "width:100%; justify-content:end; padding-top:6px; padding-right:6px; padding-bottom:8px;");
					builder.OpenComponent<IconModelClose>(27);
					builder.AddAttribute(28, "OnClick", EventCallback.Factory.Create(this, backToSearch));
					builder.CloseComponent();
					builder.CloseElement();

					builder.OpenElement(29, "div");
					builder.AddAttribute(30, "class", "row");
					builder.OpenComponent<ContactsProfileInfo>(31);
					builder.AddAttribute(32, "selectedProfile", selectedProfile);
					builder.AddAttribute(33, "cards", cards);
					builder.CloseComponent();

					builder.OpenElement(34, "div");
					builder.AddAttribute(35, "class", "d-flex flex-column");
					builder.AddAttribute(36, "style", "flex:0.5; gap:10px;");
					builder.OpenElement(37, "div");
					builder.AddMarkupContent(38, "<div class=\"transfer-title\">Баланс</div>");
					builder.OpenElement(39, "div");
					builder.AddAttribute(40, "class", "transfer-value mt-4");
					builder.OpenElement(41, "span");
					builder.AddAttribute(42, "style", "font-size: 40px;");
					builder.AddContent(43, selectedProfile.Balance.ToString("#,##0"));
					builder.CloseElement();
					builder.AddMarkupContent(44, " сум");
					builder.CloseElement();
					builder.CloseElement();

					builder.OpenComponent<Button>(45);
					builder.AddAttribute(46, "class", "btn-add");
					builder.AddAttribute(47, "Icon", "dollar");
					// Disabled at zero or a negative balance, so the modal cannot open for an
					// empty account.
					builder.AddAttribute(48, "Disabled", selectedProfile?.Balance <= 0);
					builder.AddAttribute(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => showModal()));
					builder.AddAttribute(50, "ChildContent", (RenderFragment)(content => content.AddContent(51, "Снятие средств со счета")));
					builder.CloseComponent();

					builder.CloseElement();
					builder.CloseElement();
					builder.CloseElement();
					builder.CloseElement();
				}

				builder.CloseElement();
			}

			// Both branches render the same keyed button. Only its display changes during Waiting,
			// so the button is hidden, not removed.
			RenderFragment footer = chargeState != ChargeState.Waiting
				? footerBuilder => RenderOkFooter(footerBuilder, false)
				: footerBuilder => RenderOkFooter(footerBuilder, true);

			builder.OpenComponent<Modal>(52);
			builder.AddAttribute(53, "Title", "Пользователь");
			builder.AddAttribute(54, "Visible", _visible);
			builder.AddAttribute(55, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOk));
			builder.AddAttribute(56, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
			builder.AddAttribute(57, "CloseIcon", (RenderFragment)RenderCloseIcon);
			builder.AddAttribute(58, "Footer", (OneOf<string, RenderFragment>)footer);
			builder.AddAttribute(59, "ChildContent", (RenderFragment)RenderModalContent);
			builder.CloseComponent();
		}

		/// <summary>
		/// The visibility class decides which layout shows the table through CSS. fromMobile is
		/// passed into the row click so only the mobile copy hides the search panel.
		/// </summary>
		private void RenderDriverTable(RenderTreeBuilder builder, string visibilityClass, bool fromMobile)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", visibilityClass);
			builder.AddAttribute(2, "style", "width:100%");
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "h-100");
			builder.AddAttribute(5, "style", "overflow-y:auto; width:100%;");
			builder.OpenComponent<Table<DriverInfo>>(6);
			builder.AddAttribute(7, "DataSource", driver_profiles);
			builder.AddAttribute(8, "Responsive", true);
			builder.AddAttribute(9, "Size", TableSize.Small);
			builder.AddAttribute(10, "HidePagination", true);
			builder.AddAttribute(11, "OnRowClick", EventCallback.Factory.Create<RowData<DriverInfo>>(this, e => focusedRowChanged(e.Data, fromMobile)));
			builder.AddAttribute(12, "PageSize", 100);
			// The row context is ignored because the columns read the row from their Property
			// expressions.
			builder.AddAttribute(13, "ChildContent", (RenderFragment<DriverInfo>)(context => RenderDriverColumns));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
		}

		private void RenderDriverColumns(RenderTreeBuilder builder)
		{
			builder.OpenComponent<PropertyColumn<DriverInfo, string>>(0);
			builder.AddAttribute(1, "Property", (Expression<Func<DriverInfo, string>>)(c => c.CarNumber));
			builder.AddAttribute(2, "Title", "№");
			builder.CloseComponent();

			builder.OpenComponent<PropertyColumn<DriverInfo, string>>(3);
			builder.AddAttribute(4, "Property", (Expression<Func<DriverInfo, string>>)(c => c.FullName));
			builder.AddAttribute(5, "Title", Strings.User);
			builder.CloseComponent();

			builder.OpenComponent<PropertyColumn<DriverInfo, decimal>>(6);
			builder.AddAttribute(7, "Property", (Expression<Func<DriverInfo, decimal>>)(c => c.Balance));
			builder.AddAttribute(8, "Title", "Баланс");
			// Group separators follow the current culture: 1234567 displays as "1,234,567" under
			// an English culture.
			builder.AddAttribute(9, "Format", "#,##0");
			builder.CloseComponent();
		}

		private void RenderOkFooter(RenderTreeBuilder builder, bool hidden)
		{
			builder.OpenComponent<Template>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenComponent<Button>(2);
				content.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOk));
				content.AddAttribute(4, "HtmlType", "submit");
				content.AddAttribute(5, "Icon", "check");
				content.AddAttribute(6, "Type", "primary");
				content.AddAttribute(7, "Style", hidden ? "display:none" : "");
				content.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, "Подтверждать")));
				// The key keeps one button instance across the hidden and shown footers.
				content.SetKey("submit");
				content.CloseComponent();
			}));
			builder.CloseComponent();
		}

		private void RenderCloseIcon(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Template>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenElement(2, "div");
				// Clicking the icon closes the modal the same way as Cancel.
				content.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
				content.OpenComponent<IconModelClose>(4);
				content.CloseComponent();
				content.CloseElement();
			}));
			builder.CloseComponent();
		}

		private void RenderModalContent(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.OpenElement(1, "div");

			if (cards != null && cards.Count() > 0)
			{
				// Shown only when the driver has saved cards. Selecting one fills the number and
				// expiry through cardSelected, and clearing it empties them.
				builder.OpenComponent<Select<int, BankCard>>(2);
				builder.AddAttribute(3, "DataSource", cards);
				builder.AddAttribute(4, "Style", "margin-right:10px; min-width:300px; width:100%");
				builder.AddAttribute(5, "Placeholder", "Выберите карту");
				builder.AddAttribute(6, "OnSelectedItemChanged", EventCallback.Factory.Create<BankCard>(this, cardSelected));
				builder.AddAttribute(7, "LabelName", "Number");
				builder.AddAttribute(8, "ValueName", "Id");
				builder.AddAttribute(9, "AllowClear", true);
				builder.AddAttribute(10, "SuffixIcon", (RenderFragment)(icon => icon.AddMarkupContent(11, "<img src=\"Imgs/select-icon.svg\">")));
				builder.CloseComponent();
			}

			builder.AddMarkupContent(12, "<div class=\"mt-3\">Номер карты</div>");
			builder.OpenComponent<Input<string>>(13);
			builder.AddAttribute(14, "Value", Cardnumber);
			builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Cardnumber = value));
			builder.AddAttribute(16, "ValueExpression", (Expression<Func<string>>)(() => Cardnumber));
			builder.CloseComponent();

			builder.OpenElement(17, "div");
			builder.AddAttribute(18, "class", "mt-1");
			// Filled by the holder lookup, and blank while the number is not a valid 16-digit
			// card.
			builder.AddContent(19, CardOwner);
			builder.CloseElement();

			builder.OpenElement(20, "div");
			builder.AddAttribute(21, "class", "mt-3");
			builder.AddContent(22, "Сумма(Мак: ");
			builder.AddContent(23, selectedProfile.Balance.ToString("#,##0"));
			builder.AddContent(24, " сум)");
			builder.CloseElement();

			builder.OpenComponent<InputNumber<decimal>>(25);
			// The input limits the amount to between 1000 and the driver's current balance.
			// HandleOk sends Amount as it is, without checking it again.
			builder.AddAttribute(26, "Min", 1000m);
			builder.AddAttribute(27, "Max", selectedProfile.Balance);
			builder.AddAttribute(28, "Style", "width:100%");
			builder.AddAttribute(29, "Value", Amount);
			builder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Amount = value));
			builder.AddAttribute(31, "ValueExpression", (Expression<Func<decimal>>)(() => Amount));
			builder.CloseComponent();

			builder.CloseElement();

			// Shown between HandleOk starting the charge and sendCharge finishing it.
			if (chargeState == ChargeState.Waiting)
			{
				builder.AddMarkupContent(32, "<div class=\"loader-background\"><div class=\"loader\"></div></div>");
			}

			builder.CloseElement();
		}
	}
}
