/*
 * Draws a round clickable SVG icon with an AntDesign Modal beside it that shows a self-employment
 * check for the Driver parameter. A click runs OpenSelfEmployment, which opens the modal, shows a
 * spinner, and fetches the result from SelfEmploymentApiService by driver id and Pinfl. The
 * spinner is then replaced by SelfEmploymentCheckedData. A non-success response shows a warning
 * and closes the modal, while an exception shows an error notice and leaves the modal open. The
 * modal's title, visibility and body are rebuilt from the component's fields on each render.
 */
using System;
using System.Threading.Tasks;

using AntDesign;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using ZenreZo.Client.Pages.SelfEmployment.Components;
using ZenreZo.Client.Services.AppApi;
using ZenreZo.Client.Services.SelfEmploymentApi;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.ServiceModels.SelfEmploymentCommitent;

namespace ZenreZo.Client.Components.Icons;

public class IconSelfEmployment : ComponentBase
{
    /// <summary>
    /// Passed as the modal's Visible value, and only OpenCloseModal changes it.
    /// </summary>
    private bool modalVisible = false;

    /// <summary>
    /// True while the request runs, and the modal body then shows a Spin instead of the data.
    /// </summary>
    private bool loading = false;

    /// <summary>
    /// Both properties read Driver directly, so a null Driver parameter makes them throw
    /// NullReferenceException.
    /// </summary>
    public string Pinfl
    {
        get
        {
            return Driver.Pinfl;
        }
    }

    public string apiId
    {
        get
        {
            return Driver.DriverId;
        }
    }

    [Inject]
    private NoticeHelper notice { get; set; }

    [Inject]
    private SelfEmploymentApiService selfEmploymentService { get; set; }

    /// <summary>
    /// Defaults to an empty model, so the title and the id checks have an object to read before the
    /// parent sets one.
    /// </summary>
    [Parameter]
    public DriverInfoModel Driver { get; set; } = new DriverInfoModel();

    /// <summary>
    /// Holds the last successful result, and a failed or throwing request leaves it unchanged.
    /// </summary>
    public CheckEmploymentAndCommintentRes selfEmploymentCommitent = new CheckEmploymentAndCommintentRes();

    /// <summary>
    /// Fills only the circle, because the paths drawn over it are fixed black.
    /// </summary>
    [Parameter]
    public string FillColor { get; set; } = "#fce000";

    [Parameter]
    public string Width { get; set; } = "18";

    [Parameter]
    public string Height { get; set; } = "18";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "svg");
        builder.AddAttribute(1, "style", "cursor:pointer;");
        // The handler is a component EventCallback, so Blazor re-renders this component after the
        // awaited task completes.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSelfEmployment));
        builder.AddAttribute(3, "width", Width);
        builder.AddAttribute(4, "height", Height);
        // The 925-unit square viewBox matches the circle, whose centre is 462.5,462.5 and radius
        // is 462.5. The circle fills the box, and Width and Height only scale it.
        builder.AddAttribute(5, "viewBox", "0 0 925 925");
        builder.AddAttribute(6, "fill", "none");
        builder.AddAttribute(7, "xmlns", "http://www.w3.org/2000/svg");

        builder.OpenElement(8, "circle");
        builder.AddAttribute(9, "cx", "462.5");
        builder.AddAttribute(10, "cy", "462.5");
        builder.AddAttribute(11, "r", "462.5");
        builder.AddAttribute(12, "fill", FillColor);
        builder.CloseElement();

        builder.AddMarkupContent(13,
            "<path d=\"M444.589 117.443C404.856 122.51 371.122 139.043 343.122 167.176C318.056 192.376 303.256 219.443 295.789 253.976C292.322 269.843 292.322 304.776 295.789 320.643C303.122 354.91 318.322 382.776 343.122 407.443C367.789 432.243 395.656 447.443 429.922 454.776C445.789 458.243 480.722 458.243 496.589 454.776C531.122 447.31 558.189 432.51 583.389 407.443C608.189 382.776 623.389 354.91 630.722 320.643C634.189 304.776 634.189 269.843 630.722 253.976C623.389 219.71 608.189 191.843 583.389 167.176C558.722 142.51 532.722 128.11 499.256 120.51C488.189 117.976 455.122 116.11 444.589 117.443ZM494.056 163.176C517.922 169.31 536.589 180.11 553.922 197.843C571.122 215.176 582.189 234.91 588.189 258.776C591.389 271.443 591.389 303.176 588.189 315.843C582.056 340.51 571.522 359.043 553.256 377.31C534.989 395.576 516.456 406.11 491.789 412.243C478.722 415.443 448.589 415.443 435.256 412.243C386.722 400.51 350.456 364.376 338.322 315.843C335.122 303.176 335.122 271.443 338.322 258.776C344.456 234.51 355.389 215.043 373.122 197.176C394.189 176.243 413.789 166.376 447.256 160.11C455.122 158.643 484.189 160.51 494.056 163.176Z\" fill=\"black\"></path>" +
            "<path d=\"M355.256 479.843C345.122 483.576 322.989 495.576 309.789 504.376C239.122 551.843 195.522 625.176 187.122 710.643C184.989 732.91 185.789 741.71 190.456 747.976C197.656 757.31 175.789 756.643 465.122 756.376L727.122 755.976L730.722 753.176C740.456 745.976 742.056 738.11 739.389 710.643C729.922 613.176 672.856 529.71 586.856 487.176C565.122 476.376 564.989 476.376 546.189 483.71C514.056 496.243 495.522 499.71 463.256 499.71C430.856 499.71 410.189 495.71 379.522 483.31C365.256 477.576 362.456 477.176 355.256 479.843ZM373.922 527.176C386.189 531.976 406.322 537.176 423.256 539.976C467.522 547.176 516.589 541.576 560.056 524.51C564.056 522.91 564.989 523.31 577.922 530.643C621.789 555.443 657.922 595.043 677.789 640.51C686.989 661.176 696.589 697.31 696.589 710.91V713.976H463.256H229.922V710.91C229.922 705.176 234.189 682.643 237.522 671.31C254.456 612.11 293.522 562.376 347.256 531.443C354.989 526.91 361.789 523.31 362.589 523.31C363.256 523.31 368.456 525.043 373.922 527.176Z\" fill=\"black\"></path>");
        builder.CloseElement();

        // The modal stays in the render tree beside the svg at all times; only the modalVisible
        // flag shows or hides it.
        builder.OpenComponent<Modal>(14);
        builder.AddAttribute(15, "Visible", modalVisible);
        builder.AddAttribute(16, "Closable", true);
        // Both Cancel and OK just hide the modal, and neither starts another fetch.
        builder.AddAttribute(17, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, e => OpenCloseModal(false)));
        builder.AddAttribute(18, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, e => OpenCloseModal(false)));
        // For example, Name "A" and Pinfl "123" give the title "A (123)".
        builder.AddAttribute(19, "Title", Driver.Name + " (" + Pinfl + ")");
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(21, "div");
            content.AddAttribute(22, "style", "width:100%; display:flex; flex-direction:column; align-items:center; justify-content:center;");
            // The body shows exactly one of the two: the result component when idle, or the
            // spinner while loading.
            if (!loading)
            {
                content.OpenComponent<SelfEmploymentCheckedData>(23);
                content.AddAttribute(24, "selfEmploymentCommitent", selfEmploymentCommitent);
                content.CloseComponent();
            }
            else
            {
                content.OpenComponent<Spin>(25);
                content.AddAttribute(26, "Spinning", loading);
                content.CloseComponent();
            }
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    private async Task OpenSelfEmployment()
    {
        // Without both a driver id and a Pinfl the click does nothing, with no modal and no
        // request.
        if (!string.IsNullOrEmpty(apiId) && !string.IsNullOrEmpty(Pinfl))
        {
            try
            {
                // Both the open flag and loading are set before the first await, so the render
                // during the wait shows the modal with the spinner.
                OpenCloseModal(true);
                loading = true;
                BaseResponse<CheckEmploymentAndCommintentRes> result = await selfEmploymentService.GetEmpCommitent(apiId, Pinfl);
                if (result.IsSuccess)
                {
                    // A successful response with null Data falls back to an empty model, so
                    // SelfEmploymentCheckedData is never given null from here.
                    selfEmploymentCommitent = result.Data ?? new CheckEmploymentAndCommintentRes();
                }
                else
                {
                    notice.Show(result.Message, string.Empty, NotificationType.Warning);
                    // On a non-success response the modal closes again, so the older result is not
                    // shown under the warning.
                    OpenCloseModal(false);
                }
            }
            catch (Exception ex)
            {
                // The modal stays open here, showing whatever selfEmploymentCommitent held before
                // the call.
                notice.Error(ex, string.Empty, NotificationType.Warning);
            }
            finally
            {
                // Runs on every path so the spinner is cleared, and StateHasChanged redraws with
                // the final state.
                loading = false;
                StateHasChanged();
            }
        }
    }

    private void OpenCloseModal(bool visible)
    {
        // Sets the flag and re-renders at once. It is used by the click handler and by the modal's
        // OK and Cancel buttons.
        modalVisible = visible;
        StateHasChanged();
    }
}
