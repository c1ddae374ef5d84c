/*
 * Base class for page components: it holds the paging and search state, reads the current user and
 * role from the cascaded MainLayout, and sends every reload through the virtual LoadData, which
 * pages override. The search and page-change handlers update the state first and then call
 * LoadData, which reads it.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using ZenreZo.Client.Services.MainAdminServices;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Models.ApiModels;

namespace ZenreZo.Client.Pages.BasePage;

/// <summary>
/// The shared base of the pages: the cascaded layout and its user, paging, search and roles.
/// </summary>
public class BaseRazorComponent : ComponentBase
{
    [CascadingParameter] public MainLayout mainLayout { get; set; } = null!;
    [Inject] protected NoticeHelper Notice { get; set; } = null!;
    [Inject] protected NavigationManager NavManager { get; set; } = null!;
    [Inject] protected CookieService cookies { get; set; } = null!;

    /// <summary>
    /// This is null until the layout is cascaded and has loaded the user, and the role helpers
    /// below then report no role.
    /// </summary>
    protected UserData? userData => mainLayout?.userData;

    protected bool _loading;
    protected int _total;
    protected int _pageIndex = 1;
    protected int _pageSize = 10;
    /// <summary>
    /// Gives the number of rows to skip for the current page: page 3 with size 10 skips (3 - 1) *
    /// 10 = 20.
    /// </summary>
    protected int _pageSkip => (_pageIndex - 1) * _pageSize;
    protected string searchTextValue = "";
    /// <summary>Counts the loads started, so a page that checks it shows only the last one's list.</summary>
    protected int loads;

    protected bool isSuperAdmin => mainLayout?.loginInfo?.userRole == "SuperAdmin";
    protected bool isModifier => mainLayout?.loginInfo?.userRole == "Modifier";

    protected bool isHasRole(string key) => userData?.Roles.Contains(key) ?? false;

    /// <summary>
    /// Runs the first load when the page initializes; the base LoadData does nothing, so only pages
    /// that override it load anything.
    /// </summary>
    protected override void OnInitialized()
    {
        LoadData();
    }

    protected virtual void LoadData()
    {
    }

    protected void ClearAndLoadData()
    {
        // Going back to page 1 keeps a new search or filter from asking for a page past its
        // shorter result.
        _pageIndex = 1;
        LoadData();
    }

    protected void OnSearch(string search)
    {
        // A null search becomes an empty string, so LoadData always gets text.
        searchTextValue = search ?? "";
        ClearAndLoadData();
    }

    protected void PageIndexChanged(PaginationEventArgs args)
    {
        _pageIndex = args.Page;
        _pageSize = args.PageSize;
        LoadData();
    }

    protected async Task UpdateUserData()
    {
        if (mainLayout != null)
            await mainLayout.LoadUserData(true);
    }

    protected void ChangeStates()
    {
        mainLayout?.ChangedState();
    }
}
