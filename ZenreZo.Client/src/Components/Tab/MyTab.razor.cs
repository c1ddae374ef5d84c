/*
 * Renders a tab strip container and cascades itself to its children, so each MyTabItem inside
 * MyTabItemm can read the active tab and the shared styling. The selection is held in ActiveTab.
 * ActivateTab, called from an item click, and ChangeMyTab both set it, run every item's refresh
 * through the multicast ReloadChild, and re-render. Only ActivateTab raises the ChangeTab callback
 * to the parent.
 */
using System;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ZenreZo.Client.Components.Tab;

public class MyTab : ComponentBase
{
    [Parameter]
    public string TabTitle { get; set; } = "";

    [Parameter]
    public string WrapperStyle { get; set; } = "";

    [Parameter]
    public string WrapperClass { get; set; } = "";

    [Parameter]
    public string Style { get; set; } = "";

    [Parameter]
    public string ItemStyle { get; set; } = "";

    [Parameter]
    public string ActiveTabColor { get; set; } = "";

    [Parameter]
    public RenderFragment MyTabItemm { get; set; }

    [Parameter]
    public EventCallback<object> ChangeTab { get; set; }

    [Parameter]
    public object ActiveTab { get; set; }

    [Parameter]
    public bool Rectangular { get; set; }

    [Parameter]
    public bool Bordered { get; set; }

    /// <summary>
    /// Multicast delegate. Each MyTabItem appends its own refresh in OnInitialized and removes it
    /// in Dispose.
    /// </summary>
    public Action ReloadChild { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The cascade passes this instance itself. Items therefore hold a live reference and see
        // later changes to ActiveTab and the style parameters.
        builder.OpenComponent<CascadingValue<MyTab>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(3, "div");
            content.AddAttribute(4, "style", "display:flex; flex-direction:column; gap:6px; " + WrapperStyle);
            // With Bordered false the class keeps a trailing space, so WrapperClass "x" gives "x
            // ".
            content.AddAttribute(5, "class", WrapperClass + " " + (Bordered ? "bordered" : ""));
            content.AddAttribute(6, "b-u7gfysuwet");
            if (!string.IsNullOrEmpty(TabTitle))
            {
                content.OpenElement(7, "span");
                content.AddAttribute(8, "class", "tab-title");
                content.AddAttribute(9, "b-u7gfysuwet");
                content.AddContent(10, TabTitle);
                content.CloseElement();
            }
            content.OpenElement(11, "div");
            content.AddAttribute(12, "style", Style);
            content.AddAttribute(13, "class", "my-tab " + (Rectangular ? "rectengular" : ""));
            content.AddAttribute(14, "b-u7gfysuwet");
            if (MyTabItemm != null)
            {
                content.AddContent(15, MyTabItemm);
            }
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Unlike ActivateTab it does not raise ChangeTab, so changing the selection this way sends no
    /// callback to the parent.
    /// </summary>
    public void ChangeMyTab(object tab)
    {
        ActiveTab = tab;
        // The null check is needed because ReloadChild stays null until at least one item has
        // subscribed.
        ReloadChild?.Invoke();
        StateHasChanged();
    }

    public async Task ActivateTab(object tab)
    {
        ActiveTab = tab;
        // The handler is awaited, so the items refresh after it has finished and its exception
        // reaches the click that started it.
        await ChangeTab.InvokeAsync(tab);
        ReloadChild?.Invoke();
        StateHasChanged();
    }
}
