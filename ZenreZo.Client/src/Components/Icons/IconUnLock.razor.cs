/*
 * Renders a fixed 24 by 24 pixel green padlock-shaped SVG from one markup string, and its 330 by
 * 330 viewBox scales down to that size.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ZenreZo.Client.Components.Icons;

public class IconUnLock : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The \r\n\t sequences inside the path data are whitespace, which SVG path parsing skips.
        builder.AddMarkupContent(0,
            "<svg fill=\"#4CDA52\" height=\"24px\" width=\"24px\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 330 330\" xml:space=\"preserve\">" +
            "<path d=\"M15,160c8.284,0,15-6.716,15-15V85c0-30.327,24.673-55,55-55c30.327,0,55,24.673,55,55v45h-25\r\n\t\tc-8.284,0-15,6.716-15,15v170c0,8.284,6.716,15,15,15h200c8.284,0,15-6.716,15-15V145c0-8.284-6.716-15-15-15H170V85\r\n\t\tc0-46.869-38.131-85-85-85S0,38.131,0,85v60C0,153.284,6.716,160,15,160z\"></path>" +
            "</svg>");
    }
}
