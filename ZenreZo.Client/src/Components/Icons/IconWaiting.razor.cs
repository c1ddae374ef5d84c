/*
 * Builds a static SVG by hand. The outer svg takes the Width and Height parameters, a markup block
 * adds a grey circle drawn through a clip path and two dark round-capped stroked paths, and a defs
 * block declares that clip path. There is no state or event handling, so renders differ only in
 * size.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ZenreZo.Client.Components.Icons;

/// <summary>
/// Grey waiting icon drawn in an 18-unit viewBox. Width and Height scale only the outer svg.
/// </summary>
public class IconWaiting : ComponentBase
{
    /// <summary>
    /// The text goes straight into the svg width attribute, so a bare number such as "18" is read
    /// as pixels.
    /// </summary>
    [Parameter]
    public string Width { get; set; } = "18";

    [Parameter]
    public string Height { get; set; } = "18";

    /// <summary>
    /// The sequence numbers are fixed constants, which lets Blazor's diff match frames from one
    /// render to the next.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "svg");
        builder.AddAttribute(1, "width", Width);
        builder.AddAttribute(2, "height", Height);
        builder.AddAttribute(3, "viewBox", "0 0 18 18");
        builder.AddAttribute(4, "fill", "none");
        builder.AddAttribute(5, "xmlns", "http://www.w3.org/2000/svg");
        builder.AddMarkupContent(6,
            "<g clip-path=\"url(#clip0_96_1086)\"><path d=\"M9 18C13.9706 18 18 13.9706 18 9C18 4.02944 13.9706 0 9 0C4.02944 0 0 4.02944 0 9C0 13.9706 4.02944 18 9 18Z\" fill=\"#A9A9A9\"></path></g>" +
            "<path d=\"M8.07192 9.83619C8.92446 10.6887 10.3067 10.6887 11.1592 9.83619L13.3645 7.63097C14.217 6.77843 14.217 5.39619 13.3645 4.54366C12.5119 3.69112 11.1297 3.69112 10.2771 4.54366L9.17453 5.64627\" stroke=\"#373737\" stroke-linecap=\"round\"></path>" +
            "<path d=\"M9.83604 8.07201C8.9835 7.21947 7.60126 7.21947 6.74873 8.07201L4.5435 10.2772C3.69096 11.1298 3.69096 12.512 4.5435 13.3645C5.39604 14.2171 6.77828 14.2171 7.63081 13.3645L8.73343 12.2619\" stroke=\"#373737\" stroke-linecap=\"round\"></path>");

        // The clip rect is measured in viewBox units, so it covers the whole 18-unit drawing at any
        // Width and Height.
        builder.OpenElement(7, "defs");
        // The clip path is declared after the markup that uses it. SVG looks up url(#id)
        // references by id, so this order works.
        builder.OpenElement(8, "clipPath");
        builder.AddAttribute(9, "id", "clip0_96_1086");
        builder.OpenElement(10, "rect");
        builder.AddAttribute(11, "width", "18");
        builder.AddAttribute(12, "height", "18");
        builder.AddAttribute(13, "fill", "white");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
