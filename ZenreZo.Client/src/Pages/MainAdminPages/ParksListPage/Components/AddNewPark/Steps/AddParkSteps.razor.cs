/*
 * Renders the wizard's progress bar: an AntDesign Steps control centered in a padded div, with
 * four fixed step titles and the highlighted step taken from the CurrentStep parameter.
 */
using AntDesign;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Sentry;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components.AddNewPark.Steps;

public class AddParkSteps : ComponentBase
{
    [Parameter] public int CurrentStep { get; set; }

    public int timer = 30;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "padding:10px; display:flex; justify-content:center;");
        builder.OpenComponent<AntDesign.Steps>(2);
        // The parent's step number is passed unchanged, so it has to line up with the positions of
        // the four titles below.
        builder.AddAttribute(3, "Current", CurrentStep);
        builder.AddAttribute(4, "Class", "site-navigation-steps");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildSteps);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The titles, in order, are: set up domain and database, set up the service, set up top-up
    /// charges, and finish. The method is static because it reads no instance state.
    /// </summary>
    private static void BuildSteps(RenderTreeBuilder steps)
    {
        steps.OpenComponent<Step>(6);
        steps.AddAttribute(7, "Title", "Настроить домен и базу данных");
        steps.CloseComponent();

        steps.OpenComponent<Step>(9);
        steps.AddAttribute(10, "Title", "Настроить сервис");
        steps.CloseComponent();

        steps.OpenComponent<Step>(12);
        steps.AddAttribute(13, "Title", "Настроить пополнение начисления");
        steps.CloseComponent();

        steps.OpenComponent<Step>(15);
        steps.AddAttribute(16, "Title", "Заканчивать");
        steps.CloseComponent();
    }
}
