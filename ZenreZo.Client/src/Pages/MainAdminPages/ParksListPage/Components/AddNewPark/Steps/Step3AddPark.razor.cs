/*
 * Lets an admin choose which transaction categories are used for topping up a park's balance and
 * for charging it, then saves the choice and advances the wizard. On initialization it fetches a
 * token for ParkName, stores it locally, and loads the category list that feeds both dropdowns.
 * The dropdowns write straight into YandexConfig. The save button runs AddTransactions, which
 * validates the two selections and sends them with ParkName to
 * SettingService.configureTransactions before requesting step 4.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using OneOf.Types;
using Sentry.Protocol;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks.NewFolder;
using ZenreZo.Library.Models.ApiModels.SelectModels;
using ZenreZo.Client.Services.AppApi.PartnerApi;
using ZenreZo.Client.Utils;
using ZenreZo.Client.Services;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components.AddNewPark.Steps;

public class Step3AddPark : ComponentBase
{
    [Inject]
    TransactionCategoryApiService categoryApi { get; set; }
    [Inject]
    LocalStorageService local { get; set; }
    [Inject]
    NoticeHelper notice { get; set; }
    [Inject]
    SettingService SettingService { get; set; }
    [Inject]
    TaxiParkService parkService { get; set; }

    [Parameter]
    public ZenreZo.Library.Models.ApiModels.Config.YandexConfig YandexConfig { get; set; } = new();
    [Parameter]
    public string ParkName { get; set; } = "";
    [Parameter]
    public EventCallback<int> ChangeStep { get; set; }

    private string districtId;
    private List<IdNameModel> transactions = new();
    private bool loading;
    private bool transactionLoading;

    /// <summary>
    /// A single request object is reused: each save overwrites its ParkName and YandexConfig before
    /// sending.
    /// </summary>
    private TransactionConfigure transactionConfigure = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "width:100%; height:70%; display:flex; justify-content:center; padding-top:20px;");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", "display:flex; max-width:500px; flex-direction:column; gap:10px;");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "style", "display:flex; flex-direction:column; gap:10px;");
        builder.AddMarkupContent(6, "<span>\r\n                Пополнить баланс\r\n            </span>\r\n            ");
        // Both dropdowns take their options from the same transactions list, so an empty or failed
        // load leaves both without choices. Only this first dropdown shows the loading state.
        builder.OpenComponent<Select<string, IdNameModel>>(7);
        builder.AddAttribute(8, "DataSource", (IEnumerable<IdNameModel>)transactions);
        builder.AddAttribute(9, "Loading", transactionLoading);
        builder.AddAttribute(10, "LabelName", "Name");
        builder.AddAttribute(11, "ValueName", "Id");
        builder.AddAttribute(12, "Placeholder", "Пополнить баланс");
        builder.AddAttribute(13, "Style", "min-width:200px;");
        builder.AddAttribute(14, "DefaultActiveFirstOption", false);
        builder.AddAttribute(15, "EnableSearch", true);
        builder.AddAttribute(16, "Value", YandexConfig.TransactionCategoryId);
        // ValueChanged writes the chosen Id into YandexConfig.TransactionCategoryId, which
        // AddTransactions reads later. ValueExpression points at the same property for binding.
        builder.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => YandexConfig.TransactionCategoryId = value));
        builder.AddAttribute(18, "ValueExpression", (Expression<Func<string>>)(() => YandexConfig.TransactionCategoryId));
        builder.AddAttribute(19, "SuffixIcon", (RenderFragment)(icon => icon.AddMarkupContent(20, "<img src=\"Imgs/select-icon.svg\">")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(21, "\r\n        ");

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "style", "display:flex; flex-direction:column; gap:10px;");
        builder.AddMarkupContent(24, "<span>\r\n                Списать баланс\r\n            </span>\r\n            ");
        builder.OpenComponent<Select<string, IdNameModel>>(25);
        builder.AddAttribute(26, "DataSource", (IEnumerable<IdNameModel>)transactions);
        builder.AddAttribute(27, "LabelName", "Name");
        builder.AddAttribute(28, "ValueName", "Id");
        builder.AddAttribute(29, "Placeholder", "Списать баланс");
        builder.AddAttribute(30, "Style", "min-width:200px;");
        builder.AddAttribute(31, "DefaultActiveFirstOption", false);
        builder.AddAttribute(32, "EnableSearch", true);
        builder.AddAttribute(33, "Value", YandexConfig.TransactionChargeCategoryId);
        // This uses the same binding pattern as the top-up dropdown, but writes into
        // TransactionChargeCategoryId.
        builder.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => YandexConfig.TransactionChargeCategoryId = value));
        builder.AddAttribute(35, "ValueExpression", (Expression<Func<string>>)(() => YandexConfig.TransactionChargeCategoryId));
        builder.AddAttribute(36, "SuffixIcon", (RenderFragment)(icon => icon.AddMarkupContent(37, "<img src=\"Imgs/select-icon.svg\">")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(38, "\r\n        ");

        builder.OpenComponent<Button>(39);
        builder.AddAttribute(40, "HtmlType", "submit");
        builder.AddAttribute(41, "Class", "btn-add");
        // While the loading flag is true, the button is disabled and shows a spinner.
        builder.AddAttribute(42, "Disabled", loading);
        builder.AddAttribute(43, "Loading", loading);
        builder.AddAttribute(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddTransactions));
        builder.AddAttribute(45, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(46, "Сохранять")));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The explicit StateHasChanged renders the spinner on the top-up dropdown before the
            // awaited calls begin.
            transactionLoading = true;
            StateHasChanged();

            // A null ParkName is sent as an empty string. The token is stored before the category
            // list is requested.
            var tokenResponse = await parkService.GetToken(ParkName ?? "");

            await local.SetToken(tokenResponse.token);

            var transactionsResponse = await categoryApi.List();
            // A failed response only shows its message; execution continues and the list is still
            // replaced below.
            if (!transactionsResponse.IsSuccess)
            {
                notice.Show(transactionsResponse.Message);
            }

            // Missing data becomes an empty list, which keeps the dropdowns' DataSource non-null.
            transactions = transactionsResponse.Data ?? new List<IdNameModel> { };

            StateHasChanged();
            StateHasChanged();
        }
        catch (Exception e)
        {
            notice.Error(e);
        }
        finally
        {
            // The flag is reset in finally so the loading indicator clears whether the load
            // succeeded, failed or threw.
            transactionLoading = false;
            StateHasChanged();
        }
    }

    private async Task AddTransactions()
    {
        // Both categories must be chosen. For example, with top-up set and charge empty, a
        // fill-all-fields notice appears and nothing is sent.
        if (String.IsNullOrEmpty(YandexConfig.TransactionCategoryId) || String.IsNullOrEmpty(YandexConfig.TransactionChargeCategoryId))
        {
            notice.Show("Пожалуйста, заполните все поля");
            return;
        }

        // The same category cannot be used for both. For example, Id "7" in each dropdown compares
        // equal and is rejected with a notice.
        if(YandexConfig.TransactionCategoryId == YandexConfig.TransactionChargeCategoryId)
        {
            notice.Show("Идентификаторы категорий должны быть разными");
            return;
        }

        try
        {
            // ParkName and the edited YandexConfig are attached just before sending, so the
            // request reflects the current selections.
            transactionConfigure.ParkName = ParkName;
            transactionConfigure.YandexConfig = YandexConfig;
            await SettingService.configureTransactions(transactionConfigure);
            // Step 4 is requested only if saving the configuration threw nothing.
            // Both validation checks above must also pass.
            await ChangeStep.InvokeAsync(4);
        }
        catch (Exception e)
        {
            // The exception is reported through the notice helper and the wizard keeps showing
            // this step.
            notice.Error(e);
        }
    }
}
