/*
 * Lets an administrator sort transaction categories into three balance rule groups for the partner
 * loaded at startup, then sends the edited partner back. On initialization it fetches the partner
 * and the category list, and refreshAccessCategories works out which categories no rule uses yet.
 * A card's add action stores its rule type and opens a modal. Clicks in the modal toggle
 * categories in selectedRows, and OK turns them into rules of the stored type. Rule edits stay in
 * partnerModel.BalanceRuleList until Save posts the whole model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZenreZo.Client.Components;
using ZenreZo.Client.Resources.Words;
using ZenreZo.Client.Services.AppApi.PartnerApi;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.Partners;
using ZenreZo.Library.Models.ApiModels.SelectModels;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components.AddNewPark.Steps;

public class ChargeNotChargeTransactions : ComponentBase
{
    [Inject] private TransactionCategoryApiService categoryApi { get; set; } = null!;
    [Inject] private NoticeHelper Notice { get; set; } = null!;
    [Inject] private MessageService _message { get; set; } = null!;
    [Inject] private PartnerApiService partnerApi { get; set; } = null!;

    /// <summary>
    /// Its BalanceRuleList is the one list all three cards filter by type; the model is replaced on
    /// load and after a successful save.
    /// </summary>
    private PartnerInfoModel partnerModel = new();
    private List<IdNameModel> categories = new();
    /// <summary>
    /// Categories not used by any rule of any type, sorted by name; the modal lists only these, so
    /// this UI puts a category in at most one group.
    /// </summary>
    private List<IdNameModel> accessCategories = new();
    /// <summary>
    /// Categories ticked in the open modal; cleared on OK and on cancel.
    /// </summary>
    private List<IdNameModel> selectedRows = new();

    private int total;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "transactions");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "transactions-wrapper");
        // Each card gets its own outer sequence and region, so the inner sequence numbers 0–6
        // repeated per card stay distinct for diffing.
        renderCategoryCard(builder, 4, "Не меняет баланс", BalanceRuleType.none);
        renderCategoryCard(builder, 5, "Не списывать с баланса", BalanceRuleType.notCharge);
        renderCategoryCard(builder, 6, "Списать пополнение баланс", BalanceRuleType.charge);
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "class", "btn-add save-btn-info");
        // Click arguments are discarded; errors from Save are handled inside Save itself.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => Save()));
        builder.OpenComponent<Icon>(11);
        builder.AddAttribute(12, "Type", "save");
        builder.CloseComponent();
        builder.OpenElement(13, "div");
        builder.AddContent(14, Strings.Save);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenComponent<Modal>(15);
        builder.AddAttribute(16, "Title", "Выберите категории");
        // Set by showCategoryList and cleared by HandleOk and HandleCancel.
        builder.AddAttribute(17, "Visible", _visible);
        builder.AddAttribute(18, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOk));
        builder.AddAttribute(19, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
        // The method is passed as a RenderFragment, so the modal body renders from the current
        // accessCategories and selectedRows.
        builder.AddAttribute(20, "ChildContent", (RenderFragment)renderCategoryChoice);
        builder.CloseComponent();
    }

    private void renderCategoryCard(RenderTreeBuilder builder, int sequence, string title, BalanceRuleType type)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "transactions-card col-sm-12");
        builder.OpenComponent<BalanceCatogoryComponent>(2);
        builder.AddAttribute(3, "Title", title);
        // A fresh filtered list on each render; rules of types none, charge, none give the first
        // card two items and the third card one.
        builder.AddAttribute(4, "Items", partnerModel.BalanceRuleList.Where(w => w.Type == type).ToList());
        // The captured type tells showCategoryList which group the modal will fill.
        builder.AddAttribute(5, "AddClick", new Action(() => showCategoryList(type)));
        builder.AddAttribute(6, "Removed", new Action<PartnerBalanceRuleModel>(i => removeItem(type, i)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void renderCategoryChoice(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.AddAttribute(2, "style", "height: 50vh;overflow-x: hidden;overflow-y: auto;");
        foreach (var item in accessCategories)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex align-items-center");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ItemClicked(item)));
            // Matched by Id rather than by reference, the same test ItemClicked uses.
            if (selectedRows.Any(a => a.Id == item.Id))
            {
                builder.OpenComponent<Icon>(6);
                builder.AddAttribute(7, "Type", "check-circle");
                builder.AddAttribute(8, "Theme", "twotone");
                builder.AddAttribute(9, "TwotoneColor", "#fce000");
                builder.AddAttribute(10, "Width", "24px");
                builder.AddAttribute(11, "Height", "24px");
                builder.CloseComponent();
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "style", "margin-left:16px; font-weight:700; cursor: context-menu;");
                builder.AddContent(14, item.Name);
                builder.CloseElement();
            }
            else
            {
                // Unselected rows draw an empty grey ring at the 24px size of the check icon.
                builder.AddMarkupContent(15, "<div style=\"width:24px; height:24px; padding:2px;\"><div class=\"w-100 h-100\" style=\"border: 2px solid #6c757d; border-radius:50px;\"></div></div>");
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "style", "margin-left:16px;cursor: context-menu;");
                builder.AddContent(18, item.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        var partnerResponse = await partnerApi.Get();
        if (partnerResponse.IsSuccess)
        {
            // On failure or null Data the model stays empty, so the cards show no rules.
            partnerModel = partnerResponse.Data ?? new PartnerInfoModel();
        }

        var categoryResponse = await categoryApi.List();
        // Categories load even if the partner call failed; null data gives an empty list.
        categories = categoryResponse.Data ?? new List<IdNameModel>();
        // Must run after both loads, since it compares categories with the partner's rules.
        refreshAccessCategories();
    }

    private BalanceRuleType currentCategorytype;

    private void showCategoryList(BalanceRuleType type)
    {
        // HandleOk reads this to type the new rules, so the type chosen here decides the group.
        currentCategorytype = type;
        _visible = true;
        StateHasChanged();
    }
    
    private void removeItem(BalanceRuleType type, PartnerBalanceRuleModel item)
    {
        // Matches by rule Id; if nothing matches, no rule is removed but the available list is
        // still rebuilt.
        var remove = partnerModel.BalanceRuleList.FirstOrDefault(f=>f.Id == item.Id);
        if(remove != null)
            partnerModel.BalanceRuleList.Remove(remove);
        // Rebuilding puts the removed rule's category back in the modal list.
        refreshAccessCategories();
    }

    private void refreshAccessCategories()
    {
        accessCategories = categories.Where(w =>
            !partnerModel.BalanceRuleList.Any(a => a.CategoryId == w.Id)).OrderBy(o=>o.Name).ToList();
        // Count of categories still open for assignment.
        total = accessCategories.Count();
    }

    private async Task HandleOk(MouseEventArgs e)
    {
        // Each selected category becomes a rule of currentCategorytype: picking two categories
        // after the third card's add button adds two charge rules.
        partnerModel.BalanceRuleList
            .AddRange(selectedRows.ToList().Select(s => new PartnerBalanceRuleModel()
            {
                CategoryId = s.Id,
                Name = s.Name,
                Type = currentCategorytype
            }).ToList());
        _visible = false;
        // A new empty list, so the next modal opens with nothing ticked.
        selectedRows = new List<IdNameModel>();
        // Newly assigned categories drop out of the available list.
        refreshAccessCategories();
        StateHasChanged();
    }


    private async Task ItemClicked(IdNameModel item)
    {
        // Toggle by Id: a second click on the same category removes it from the selection.
        var search = selectedRows.FirstOrDefault(f => f.Id == item.Id);
        if (search != null)
        {
            selectedRows.Remove(search);
        }
        else
        {
            selectedRows.Add(item);
        }

        StateHasChanged();
    }

    private void HandleCancel(MouseEventArgs e)
    {
        _visible = false;
        // Discards the selection without changing any rule.
        selectedRows = new List<IdNameModel>();
        StateHasChanged();
    }

    private async void Save()
    {
        try
        {
            // Sends the whole model with every rule edit; on success the local model becomes the
            // returned data.
            var response = await partnerApi.Update(partnerModel);
            if (response.IsSuccess)
            {
                partnerModel = response.Data ?? new PartnerInfoModel();
                StateHasChanged();
                await _message.Success("Изменение успешно сохранено");
            }
            else Notice.Show(response.Message);
        }
        catch (Exception e)
        {
            // Exceptions from the update or the success message are shown through Notice rather
            // than thrown.
            Notice.Error(e);
        }
    }

    /// <summary>
    /// Modal visibility, read when the tree is built.
    /// </summary>
    private bool _visible;
}
