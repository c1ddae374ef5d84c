/*
 * Renders one clickable tab inside a MyTab, reading the cascaded MyTab for the active tab, item
 * style, and rectangular and bordered flags. On initialization it computes IsActive and adds a
 * refresh to MyTab.ReloadChild, so every selection change recomputes each subscribed item, and
 * Dispose removes that refresh. A click hands this item's Tab to MyTab.ActivateTab. Without a
 * cascaded MyTab the item uses its own Style only, is never active, and ignores clicks.
 */
using System;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ZenreZo.Client.Components.Tab;

public class MyTabItem : ComponentBase, IDisposable
{
    /// <summary>
    /// ChangeActive is the only place in this class that sets it.
    /// </summary>
    public bool IsActive;

    [CascadingParameter]
    public MyTab MyTab { get; set; }

    [Parameter]
    public string Label { get; set; } = "";

    [Parameter]
    public object Tab { get; set; }

    [Parameter]
    public string Style { get; set; } = "";

    public string style
    {
        get
        {
            if (MyTab == null)
            {
                if (string.IsNullOrEmpty(Style))
                {
                    return "";
                }
                return Style;
            }
            // Joins the parent's ItemStyle and this item's Style, adding a semicolon only when
            // ItemStyle lacks one. For example, "color:red" and "margin:0" give "color:red  ;
            // margin:0". An empty ItemStyle yields "  ; " before Style, and a null ItemStyle
            // throws on EndsWith.
            return $"{MyTab.ItemStyle}  {((MyTab.ItemStyle.EndsWith(";") ? "" : ";"))} {Style}";
        }
    }

    [Parameter]
    public string Prefix { get; set; } = "";

    [Parameter]
    public string Badge { get; set; } = "";

    [Parameter]
    public string BadgeTextColor { get; set; } = "white";

    [Parameter]
    public string BadgeColor { get; set; } = "red";

    public bool Rectangular
    {
        get
        {
            if (MyTab == null)
            {
                return false;
            }
            return MyTab.Rectangular;
        }
    }

    public bool Bordered
    {
        get
        {
            if (MyTab == null)
            {
                return false;
            }
            return MyTab.Bordered;
        }
    }

    public string ActiveColor
    {
        get
        {
            if (MyTab == null || !IsActive)
            {
                return "";
            }
            // Empty unless this item is active, so inactive items keep their own background.
            return "background: " + MyTab.ActiveTabColor + ";";
        }
    }

    /// <summary>
    /// Shown when Label is empty, where an enum value shows its Description attribute if it has
    /// one.
    /// </summary>
    public string TabLabel => StringFormater.GetTabDescription(Tab);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeTab));
        builder.AddAttribute(2, "style", ActiveColor + " " + style);
        builder.AddAttribute(3, "class", $"my-tab-item {(IsActive ? "tab-item-active" : "tab-item-inactive")} {(Rectangular ? "rectengular-item" : "")} {(IsActive && Bordered ? "bordered" : "")}");
        builder.AddAttribute(4, "b-htleoitwu1");
        if (!string.IsNullOrEmpty(Prefix))
        {
            builder.OpenElement(5, "img");
            builder.AddAttribute(6, "class", "my-icon");
            builder.AddAttribute(7, "src", Prefix);
            builder.AddAttribute(8, "b-htleoitwu1");
            builder.CloseElement();
        }
        if (!string.IsNullOrEmpty(Label))
        {
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "tab-label");
            builder.AddAttribute(11, "b-htleoitwu1");
            builder.AddContent(12, Label);
            builder.CloseElement();
        }
        else
        {
            // Without a Label the text is added as bare content, not inside the tab-label span.
            builder.AddContent(13, TabLabel);
        }
        if (!string.IsNullOrEmpty(Badge))
        {
            builder.OpenElement(14, "div");
            // BadgeTextColor comes after the fixed color:white in the same declaration list, so it
            // decides the text colour.
            builder.AddAttribute(15, "style", "width:32px; aspect-ratio: 1 / 1; background-color:" + BadgeColor + "; border-radius:50%; color:white; font-size:12px;display: grid; place-items: center; color: " + BadgeTextColor + "; line-height: initial;");
            builder.AddAttribute(16, "b-htleoitwu1");
            builder.AddContent(17, Badge);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Kept so Dispose can remove exactly this delegate from the multicast ReloadChild.
    /// </summary>
    private Action reload;

    /// <summary>
    /// Runs once. It computes the initial state, then appends its own refresh to MyTab.ReloadChild
    /// so that later tab changes update it, until Dispose removes it.
    /// </summary>
    protected override void OnInitialized()
    {
        if (MyTab != null)
        {
            ChangeActive();
            reload = delegate
            {
                ChangeActive();
            };
            // Delegate.Combine appends to the invocation list, and on a null list it returns
            // reload alone.
            MyTab.ReloadChild = (Action)Delegate.Combine(MyTab.ReloadChild, reload);
        }
    }

    public void Dispose()
    {
        if (MyTab != null && reload != null)
        {
            // Removes this item's own delegate. Without this, the disposed item would stay on the
            // list that ReloadChild runs.
            MyTab.ReloadChild = (Action)Delegate.Remove(MyTab.ReloadChild, reload);
        }
    }

    private void ChangeActive()
    {
        // If either side is null, the item is not active.
        IsActive = MyTab?.ActiveTab != null && Tab != null && MyTab.ActiveTab.ToString() == Tab.ToString();
        StateHasChanged();
    }

    private async Task ChangeTab()
    {
        if (MyTab != null)
        {
            // ActivateTab awaits the parent's ChangeTab and refreshes all items before this item
            // re-renders.
            await MyTab.ActivateTab(Tab);
            StateHasChanged();
        }
    }
}
