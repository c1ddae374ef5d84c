/*
 * Shows the action history passed in DataSource as a compact unpaginated table with name, status
 * badge and timestamp columns under a divider heading. When the list is null or empty, nothing is
 * rendered. Two parallel switches map each status enum value to a display label and a CSS class.
 * StateChanged lets a parent that holds a component reference request a re-render after changing
 * the list in place.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.SelfEmployment;
using Models = ZenreZo.Library.Models;

namespace ZenreZo.Client.Pages.SelfEmployment.Components;

public class SelfEmploymentDatas : ComponentBase
{

	#region Input

    /// <summary>
    /// The parent's list instance is rendered directly, so adding or removing items in place does
    /// not by itself trigger a re-render; StateChanged exists for that case.
    /// </summary>
    [Parameter]
    public List<Models.ApiModels.SelfEmployment.SelfEmploymentHistory> DataSource { get; set; } = new List<Models.ApiModels.SelfEmployment.SelfEmploymentHistory>();

      #endregion

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null or empty list skips the whole block, including the heading, so the component
        // emits no markup at all.
        if (DataSource != null && DataSource.Count > 0)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mt-3");
            builder.AddAttribute(2, "style", "display:flex; flex-direction:column; gap:10px; justify-content:end; align-items:end; width:100%;");

            builder.OpenComponent<Divider>(3);
            builder.AddAttribute(4, "Style", "font-size:16px; font-weight:500");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(6, "История действий")));
            builder.CloseComponent();

            builder.OpenComponent<Table<SelfEmploymentHistory>>(8);
            builder.AddAttribute(9, "DataSource", (IEnumerable<SelfEmploymentHistory>)DataSource);
            builder.AddAttribute(10, "Style", "width:100% !important;");
            builder.AddAttribute(11, "Size", TableSize.Small);
            builder.AddAttribute(12, "HidePagination", true);
            builder.AddAttribute(13, "ChildContent", (RenderFragment<SelfEmploymentHistory>)(context => columns =>
            {
                columns.OpenComponent<PropertyColumn<SelfEmploymentHistory, string>>(14);
                columns.AddAttribute(15, "Property", (Expression<Func<SelfEmploymentHistory, string>>)(c => c.Name));
                columns.AddAttribute(16, "Title", "Вид");
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SelfEmploymentHistory, SelfEmploymentStep>>(18);
                columns.AddAttribute(19, "Property", (Expression<Func<SelfEmploymentHistory, SelfEmploymentStep>>)(c => c.Step));
                columns.AddAttribute(20, "Title", "Статус");
                // The Step column replaces the raw enum with a div whose class is "btn-status "
                // plus statusStyle; for example, Canceled gives "btn-status cancel" and the label
                // from statusName.
                columns.AddAttribute(21, "ChildContent", (RenderFragment)(cell =>
                {
                    cell.OpenElement(22, "div");
                    cell.AddAttribute(23, "class", "btn-status " + statusStyle(context.Step));
                    cell.AddAttribute(24, "style", "width:95px; text-align: center; font-size: 16px; line-height: 12px;");
                    cell.AddContent(25, statusName(context.Step));
                    cell.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SelfEmploymentHistory, DateTime?>>(27);
                columns.AddAttribute(28, "Property", (Expression<Func<SelfEmploymentHistory, DateTime?>>)(c => c.Date));
                columns.AddAttribute(29, "Title", "Дата");
                columns.AddAttribute(30, "ChildContent", (RenderFragment)(cell =>
                {
                    // A null Date leaves the cell empty; otherwise the date and time are added as
                    // two text nodes on one line, separated only by the trailing space in the
                    // first format string.
                    if (context.Date.HasValue)
                    {
                        cell.AddContent(31, context.Date.Value.ToString("dd.MM.yyyy "));
                        cell.AddContent(32, context.Date.Value.ToString("HH:mm:ss"));
                    }
                }));
                columns.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }

    /// <summary>
    /// StateHasChanged is protected on ComponentBase, so this public wrapper is how a parent
    /// holding a reference asks for a re-render after changing DataSource contents.
    /// </summary>
    public void StateChanged()
	{
        StateHasChanged();
    }

    /// <summary>
    /// Steps without an arm fall to the default and get an empty label, so a new enum value shows a
    /// blank badge until both this switch and statusStyle gain an arm.
    /// </summary>
    private string statusName(SelfEmploymentStep step)
    {
        return step switch
        {
            SelfEmploymentStep.Active => "Активный",
            SelfEmploymentStep.Canceled => "Отменен",
            SelfEmploymentStep.SendedLink => "Ссылка отправлена",
            _ => "",
        };
    }

    /// <summary>
    /// Keep this switch in step with statusName over the same three values; an unmatched step gives
    /// an empty class, so only "btn-status " is applied.
    /// </summary>
    private string statusStyle(SelfEmploymentStep step)
    {
        return step switch
        {
            SelfEmploymentStep.Active => "active",
            SelfEmploymentStep.Canceled => "cancel",
            SelfEmploymentStep.SendedLink => "waiting",
            _ => "",
        };
    }
}
