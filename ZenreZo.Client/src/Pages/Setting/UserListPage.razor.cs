/*
 * Renders a user administration page: a table of users loaded through the user API, with an add
 * button, per-row edit and delete actions, and a modal form for the login, phone, password and
 * roles. LoadData fetches the list and sets the loading flag and total around the request. create
 * and openedit prepare a UserListModel and hand it to open, which fetches the role list if none is
 * held, chooses the password mode from the Id and shows the modal. The modal's inputs write
 * straight into selectedUser. HandleOk validates it, sends it to the update call, closes the modal
 * and reloads the list, while HandleCancel only hides the modal.
 */
using System.Linq.Expressions;
using AntDesign;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using OneOf;
using ZenreZo.Client.Components.Icons;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Resources.Words;
using ZenreZo.Client.Services.AppApi.UserApi;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Helpers;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.SelectModels;
using ZenreZo.Library.Models.ApiModels.Users;

namespace ZenreZo.Client.Pages.Setting;

/// <summary>
/// The same setting_user role is also passed to the RoleDirector wrapper at the root of the render
/// tree.
/// </summary>
[Authorize(Roles = nameof(RoleEnums.setting_user))]
[Route("/users")]
public class UserListPage : BaseRazorComponent
{

    [Inject] private MessageService _message { get; set; }
    [Inject] private ModalService _modalService { get; set; }
    [Inject] private UserApiService userApi { get; set; }

    /// <summary>
    /// Table rows; null until the first LoadData completes, after which a missing response payload
    /// is replaced by an empty list.
    /// </summary>
    private List<UserListModel> items { get; set; }
    /// <summary>
    /// Role options for the modal; open fetches them only while this is null or empty, so an empty
    /// response makes every later open request them again.
    /// </summary>
    private IEnumerable<IdNameModel> roles { get; set; }
    /// <summary>
    /// The user being edited in the modal; inputs write into this object directly, which is why
    /// openedit passes a copy rather than the table row.
    /// </summary>
    private UserListModel selectedUser { get; set; } = new UserListModel();

    /// <summary>
    /// Bound to the modal's Visible parameter; open sets it, HandleOk and HandleCancel clear it.
    /// </summary>
    private bool _visible = false;


    /// <summary>
    /// True when the edited user has a non-empty Id; the form then offers an opt-in password change
    /// instead of a required password.
    /// </summary>
    bool withChangePassword = false;
    /// <summary>
    /// State of the password-change toggle; open resets it to false, and only when it is true is
    /// the password input enabled and the typed password kept on save.
    /// </summary>
    bool changePassword = false;


    /// <summary>
    /// Builds the page in code with fixed sequence literals, which Blazor's diffing uses to match
    /// frames between renders, so each literal must stay unique within its builder and keep its
    /// position. The modal is emitted on every render and shown or hidden through _visible.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RoleDirector>(0);
        builder.AddAttribute(1, "Role", RoleEnums.setting_user);
        builder.AddAttribute(2, "Page", (RenderFragment)(page =>
        {
            // Until the inherited userData is set, the add button and table are skipped; the modal
            // further down is still emitted.
            if (userData != null)
            {
                page.OpenElement(3, "div");
                page.AddAttribute(4, "class", "o-card");
                page.AddAttribute(5, "style", "padding-top:1px");

                page.OpenComponent<Space>(6);
                page.AddAttribute(7, "Class", "main-space");
                page.AddAttribute(8, "ChildContent", (RenderFragment)(space =>
                {
                    space.OpenComponent<SpaceItem>(9);
                    space.AddAttribute(10, "ChildContent", (RenderFragment)(spaceItem =>
                    {
                        spaceItem.OpenComponent<Button>(11);
                        spaceItem.AddAttribute(12, "Class", "btn-add");
                        // Opens the modal for a new user; create supplies an empty Roles list for
                        // the role toggles to add to.
                        spaceItem.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => create()));
                        spaceItem.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, "Добавить")));
                        spaceItem.CloseComponent();
                    }));
                    space.CloseComponent();
                }));
                page.CloseComponent();

                page.OpenElement(16, "div");
                page.AddAttribute(17, "class", "between-space-table");

                page.OpenComponent<Table<UserListModel>>(18);
                page.AddAttribute(19, "DataSource", (IEnumerable<UserListModel>)items);
                page.AddAttribute(20, "Responsive", true);
                page.AddAttribute(21, "Size", TableSize.Small);
                // With a page size of 1000, all users appear on one page unless there are more
                // than 1000 of them.
                page.AddAttribute(22, "PageSize", 1000);
                // The table calls this fragment with each row as context; the cell templates and
                // the role binding below read and write that row.
                page.AddAttribute(23, "ChildContent", (RenderFragment<UserListModel>)(context => columns =>
                {
                    columns.OpenComponent<PropertyColumn<UserListModel, int>>(24);
                    columns.AddAttribute(25, "Property", (Expression<Func<UserListModel, int>>)(c => c.Number));
                    columns.AddAttribute(26, "Title", "№");
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<UserListModel, string>>(27);
                    columns.AddAttribute(28, "Property", (Expression<Func<UserListModel, string>>)(c => c.Name));
                    columns.AddAttribute(29, "Title", Strings.User);
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<UserListModel, string>>(30);
                    columns.AddAttribute(31, "Property", (Expression<Func<UserListModel, string>>)(c => c.Phone));
                    columns.AddAttribute(32, "Title", Strings.Phone);
                    columns.AddAttribute(33, "ChildContent", (RenderFragment)(cell =>
                    {
                        cell.OpenElement(34, "div");
                        cell.AddAttribute(35, "class", "d-flex justify-content-center");
                        // Unconfirmed phone numbers are drawn in red, confirmed ones in black.
                        cell.AddAttribute(36, "style", "color:" + (context.IsPhoneConfirmed ? "black" : "red"));
                        cell.AddContent(37, context.Phone);
                        cell.CloseElement();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<UserListModel, List<string>>>(38);
                    columns.AddAttribute(39, "Property", (Expression<Func<UserListModel, List<string>>>)(c => c.Roles));
                    columns.AddAttribute(40, "Title", "Роль");
                    // Field, FieldChanged and FieldExpression bind the column two-way to the row's
                    // Roles, so a change raised by the column replaces that row's list.
                    columns.AddAttribute(41, "Field", context.Roles);
                    columns.AddAttribute(42, "FieldChanged", EventCallback.Factory.Create<List<string>>(this, value => context.Roles = value));
                    columns.AddAttribute(43, "FieldExpression", (Expression<Func<List<string>>>)(() => context.Roles));
                    columns.AddAttribute(44, "ChildContent", (RenderFragment)(cell =>
                    {
                        cell.OpenElement(45, "div");
                        cell.AddAttribute(46, "style", "display:flex; flex-wrap:wrap;");
                        // A role name that is not a RoleEnums value gets an empty description and
                        // produces no tag; for roles setting_user and an unknown name, only one
                        // tag is drawn.
                        foreach (var role in context.Roles)
                        {
                            var description = getEnumDesc(role);
                            if (!string.IsNullOrEmpty(description))
                            {
                                cell.OpenComponent<Tag>(47);
                                cell.AddAttribute(48, "Color", "#fce000");
                                cell.AddAttribute(49, "Style", "color:#000; margin:2px;");
                                cell.AddAttribute(50, "ChildContent", (RenderFragment)(tag => tag.AddContent(51, description)));
                                cell.CloseComponent();
                            }
                        }
                        cell.CloseElement();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<UserListModel, int>>(52);
                    // This column also binds Number, but its ChildContent replaces the cell with
                    // edit and delete buttons.
                    columns.AddAttribute(53, "Property", (Expression<Func<UserListModel, int>>)(c => c.Number));
                    columns.AddAttribute(54, "Title", Strings.Action);
                    columns.AddAttribute(55, "ChildContent", (RenderFragment)(cell =>
                    {
                        cell.OpenComponent<Space>(56);
                        cell.AddAttribute(57, "ChildContent", (RenderFragment)(actions =>
                        {
                            actions.OpenComponent<SpaceItem>(58);
                            actions.AddAttribute(59, "ChildContent", (RenderFragment)(editItem =>
                            {
                                editItem.OpenComponent<Button>(60);
                                editItem.AddAttribute(61, "Size", "small");
                                // openedit passes a copy of the row, so editing in the modal
                                // leaves the table row unchanged unless the list is reloaded after
                                // saving.
                                editItem.AddAttribute(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => openedit(context)));
                                editItem.AddAttribute(63, "Style", "border-color: #4CDA52");
                                editItem.AddAttribute(64, "ChildContent", (RenderFragment)(text => text.AddContent(65, Strings.Edit)));
                                editItem.CloseComponent();
                            }));
                            actions.CloseComponent();

                            actions.OpenComponent<SpaceItem>(66);
                            actions.AddAttribute(67, "ChildContent", (RenderFragment)(deleteItem =>
                            {
                                deleteItem.OpenComponent<Popconfirm>(68);
                                deleteItem.AddAttribute(69, "Title", Strings.Sure_To_Delete);
                                // DeleteUser runs only after the user confirms in the popup, and
                                // it reloads the list whatever the server answers.
                                deleteItem.AddAttribute(70, "OnConfirm", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteUser(context.Id)));
                                deleteItem.AddAttribute(71, "OkText", Strings.YES);
                                deleteItem.AddAttribute(72, "CancelText", Strings.NO);
                                deleteItem.AddAttribute(73, "ChildContent", (RenderFragment)(confirm =>
                                {
                                    confirm.OpenComponent<Button>(74);
                                    confirm.AddAttribute(75, "Size", "small");
                                    confirm.AddAttribute(76, "Danger", true);
                                    confirm.AddAttribute(77, "ChildContent", (RenderFragment)(text => text.AddContent(78, Strings.Delete)));
                                    confirm.CloseComponent();
                                }));
                                deleteItem.CloseComponent();
                            }));
                            actions.CloseComponent();
                        }));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                // The pager tuple is read as page size, current page, total, CSS class and change
                // callback; they are forwarded to a Pagination with an extra class appended to the
                // given one.
                page.AddAttribute(79, "PaginationTemplate", (RenderFragment<(int, int, int, string, EventCallback<PaginationEventArgs>)>)(pager => pagination =>
                {
                    pagination.OpenComponent<Pagination>(80);
                    pagination.AddAttribute(81, "Class", pager.Item4 + " my-custom-pagination");
                    pagination.AddAttribute(82, "Total", pager.Item3);
                    pagination.AddAttribute(83, "PageSize", pager.Item1);
                    pagination.AddAttribute(84, "Current", pager.Item2);
                    pagination.AddAttribute(85, "OnChange", EventCallback.Factory.Create<PaginationEventArgs>(this, pager.Item5));
                    pagination.CloseComponent();
                }));
                page.CloseComponent();

                page.CloseElement();
                page.CloseElement();
            }

            // The footer buttons call the same HandleOk and HandleCancel as the modal's own OnOk
            // and OnCancel; SetKey gives each button a stable identity for diffing.
            RenderFragment footer = footerBuilder =>
            {
                footerBuilder.OpenComponent<Template>(86);
                footerBuilder.AddAttribute(87, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<Button>(88);
                    buttons.AddAttribute(89, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOk));
                    buttons.AddAttribute(90, "HtmlType", "submit");
                    buttons.AddAttribute(91, "Type", "primary");
                    buttons.AddAttribute(92, "ChildContent", (RenderFragment)(text => text.AddContent(93, "Ок")));
                    buttons.SetKey("submit");
                    buttons.CloseComponent();

                    buttons.OpenComponent<Button>(94);
                    buttons.AddAttribute(95, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
                    buttons.AddAttribute(96, "ChildContent", (RenderFragment)(text => text.AddContent(97, "Отмена")));
                    buttons.SetKey("back");
                    buttons.CloseComponent();
                }));
                footerBuilder.CloseComponent();
            };

            // Replaces the close icon with one wrapped in a div whose click runs HandleCancel.
            RenderFragment closeIcon = iconBuilder =>
            {
                iconBuilder.OpenComponent<Template>(98);
                iconBuilder.AddAttribute(99, "ChildContent", (RenderFragment)(icon =>
                {
                    icon.OpenElement(100, "div");
                    icon.AddAttribute(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
                    icon.OpenComponent<IconModelClose>(102);
                    icon.CloseComponent();
                    icon.CloseElement();
                }));
                iconBuilder.CloseComponent();
            };

            page.OpenComponent<Modal>(103);
            page.AddAttribute(104, "Title", "Пользователь");
            // The modal opens and closes only when a re-render passes a new _visible value.
            page.AddAttribute(105, "Visible", _visible);
            page.AddAttribute(106, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOk));
            page.AddAttribute(107, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
            page.AddAttribute(108, "CloseIcon", closeIcon);
            // Footer is a nullable OneOf of string or fragment, hence the inner cast that wraps
            // the fragment and the outer cast to the nullable type.
            page.AddAttribute(109, "Footer", (OneOf<string, RenderFragment>?)(OneOf<string, RenderFragment>)footer);
            page.AddAttribute(110, "ChildContent", (RenderFragment)(form =>
            {
                form.AddMarkupContent(111, "<div class=\"mt-2\">Логин</div>");
                form.OpenComponent<Input<string>>(112);
                // Each input binds two-way to selectedUser, so HandleOk reads the typed values
                // without a separate form model.
                form.AddAttribute(113, "Value", selectedUser.Name);
                form.AddAttribute(114, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedUser.Name = value));
                form.AddAttribute(115, "ValueExpression", (Expression<Func<string>>)(() => selectedUser.Name));
                form.CloseComponent();

                form.AddMarkupContent(116, "<div class=\"mt-2\">Тел. номер</div>");
                form.OpenComponent<Input<string>>(117);
                form.AddAttribute(118, "Value", selectedUser.Phone);
                form.AddAttribute(119, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedUser.Phone = value));
                form.AddAttribute(120, "ValueExpression", (Expression<Func<string>>)(() => selectedUser.Phone));
                form.CloseComponent();

                // Existing users get a toggle that enables the password input; new users get a
                // plain password field that HandleOk requires to be filled.
                if (withChangePassword)
                {
                    form.OpenElement(121, "div");
                    form.AddAttribute(122, "class", "d-flex align-items-center mt-2");
                    // A click flips changePassword and re-renders, which swaps the checked icon
                    // for the empty circle and toggles the Disabled state of the password input
                    // below.
                    form.AddAttribute(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        changePassword = !changePassword;
                        StateHasChanged();
                    }));
                    if (changePassword)
                    {
                        form.OpenComponent<Icon>(124);
                        form.AddAttribute(125, "Type", "check-circle");
                        form.AddAttribute(126, "Theme", "twotone");
                        form.AddAttribute(127, "TwotoneColor", "#fce000");
                        form.AddAttribute(128, "Width", "24px");
                        form.AddAttribute(129, "Height", "24px");
                        form.CloseComponent();
                        form.AddMarkupContent(130, "<div style=\"margin-left:16px; font-weight:700; cursor: context-menu;\">Изменить пароль</div>");
                    }
                    else
                    {
                        form.AddMarkupContent(131, "<div style=\"width:24px; height:24px; padding:2px;\"><div class=\"w-100 h-100\" style=\"border: 2px solid #6c757d; border-radius:50px;\"></div></div>");
                        form.AddMarkupContent(132, "<div style=\"margin-left:16px;cursor: context-menu;\">Изменить пароль</div>");
                    }
                    form.CloseElement();

                    form.OpenComponent<InputPassword>(133);
                    // While disabled, any password held is still bound here, but HandleOk blanks
                    // Password before saving when the toggle is off.
                    form.AddAttribute(134, "Disabled", !changePassword);
                    form.AddAttribute(135, "Value", selectedUser.Password);
                    form.AddAttribute(136, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedUser.Password = value));
                    form.AddAttribute(137, "ValueExpression", (Expression<Func<string>>)(() => selectedUser.Password));
                    form.CloseComponent();
                }
                else
                {
                    form.AddMarkupContent(138, "<div class=\"mt-2\">Пароль</div>");
                    form.OpenComponent<InputPassword>(139);
                    form.AddAttribute(140, "Value", selectedUser.Password);
                    form.AddAttribute(141, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedUser.Password = value));
                    form.AddAttribute(142, "ValueExpression", (Expression<Func<string>>)(() => selectedUser.Password));
                    form.CloseComponent();
                }

                form.AddMarkupContent(143, "<div class=\"mt-2\">Роль</div>");
                form.OpenElement(144, "div");
                form.AddAttribute(145, "class", "row m-0 p-2");
                form.AddAttribute(146, "style", "border: 1px solid #F1F0ED;");
                // One clickable row per role: membership in selectedUser.Roles decides between the
                // checked icon and the empty circle, and the label is the enum description, which
                // is empty for names that do not parse.
                foreach (var item in roles)
                {
                    form.OpenElement(147, "div");
                    form.AddAttribute(148, "class", "d-flex align-items-center");
                    form.AddAttribute(149, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ItemClicked(item.Name)));
                    if (selectedUser.Roles.Contains(item.Name))
                    {
                        form.OpenComponent<Icon>(150);
                        form.AddAttribute(151, "Type", "check-circle");
                        form.AddAttribute(152, "Theme", "twotone");
                        form.AddAttribute(153, "TwotoneColor", "#fce000");
                        form.AddAttribute(154, "Width", "24px");
                        form.AddAttribute(155, "Height", "24px");
                        form.CloseComponent();
                        form.OpenElement(156, "div");
                        form.AddAttribute(157, "style", "margin-left:16px; font-weight:700; cursor: context-menu;");
                        form.AddContent(158, getEnumDesc(item.Name));
                        form.CloseElement();
                    }
                    else
                    {
                        form.AddMarkupContent(159, "<div style=\"width:24px; height:24px; padding:2px;\"><div class=\"w-100 h-100\" style=\"border: 2px solid #6c757d; border-radius:50px;\"></div></div>");
                        form.OpenElement(160, "div");
                        form.AddAttribute(161, "style", "margin-left:16px;cursor: context-menu;");
                        form.AddContent(162, getEnumDesc(item.Name));
                        form.CloseElement();
                    }
                    form.CloseElement();
                }
                form.CloseElement();
            }));
            page.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Sets _loading and re-renders before the request so the flag is shown during it, then stores
    /// the rows and sets _total to their count. As an async void method it returns at the first
    /// await, so DeleteUser and HandleOk go on without waiting for the reload.
    /// </summary>
    protected override async void LoadData()
    {
        _loading = true;
        StateHasChanged();
        var response = await userApi.List();
        items = response.Data ?? new List<UserListModel>();
        _total = items.Count();
        _loading = false;
        StateHasChanged();
        return;
    }

    /// <summary>
    /// A new user has no Id, so open shows the required-password form; the empty Roles list is what
    /// ItemClicked adds to and removes from.
    /// </summary>
    void create()
    {
        var user = new UserListModel();

        user.Roles = new List<string>();

        open(user);
    }

    /// <summary>
    /// Copies the row so modal edits do not touch the table before saving; ToList gives the copy
    /// its own roles list, so toggling roles leaves the row's list alone, and a null Roles stays
    /// null.
    /// </summary>
    void openedit(UserListModel user)
    {
        var item = new UserListModel()
        {
            Id = user.Id,
            Name = user.Name,
            Password = user.Password,
            Roles = user.Roles?.ToList(),
            Phone = user.Phone
        };

        open(item);

    }

    /// <summary>
    /// Requests roles from the API only when none are held, then derives the password mode from the
    /// Id: null or empty means a new user. changePassword is reset so a toggle left on from an
    /// earlier edit does not carry over. selectedUser and _visible are both set before the
    /// re-render, so the modal opens with the user's values already filled in.
    /// </summary>
    async void open(UserListModel user)
    {
        if (roles == null || roles.Count() == 0)
        {
            var response = await userApi.Roles();
            roles = response.Data ?? new List<IdNameModel>();
        }

        withChangePassword = !string.IsNullOrEmpty(user.Id);
        changePassword = false;



        selectedUser = user;
        _visible = true;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Shows a success message when the API reports success and the server's message otherwise,
    /// then reloads the list in both cases; if the call throws, the reload is skipped and the
    /// exception goes to Notice.Error.
    /// </summary>
    public async void DeleteUser(string id)
    {
        try
        {
            var response = await userApi.Delete(id);
            if (response.IsSuccess)
            {
                await _message.Success("Успешно удалены");
            }
            else
            {
                Notice.Show(response.Message);
            }
            LoadData();
        }
        catch (Exception ex)
        {
            Notice.Error(ex);
        }
    }


    /// <summary>
    /// Toggles membership of one role in the edited user's list: with roles a and b, clicking a
    /// leaves only b, and clicking a again adds it back at the end. The re-render updates the
    /// checked icons.
    /// </summary>
    private async Task ItemClicked(string role)
    {
        if (selectedUser.Roles.Contains(role))
        {
            selectedUser.Roles.Remove(role);
        }
        else
        {
            selectedUser.Roles.Add(role);
        }

        StateHasChanged();

    }

    /// <summary>
    /// Checks run in order and stop at the first failure with a warning: at least one role, a
    /// login, a password for new users only, then the phone range. Nothing is sent until every
    /// check passes.
    /// </summary>
    private async Task HandleOk(MouseEventArgs e)
    {
        if (selectedUser.Roles.Count() == 0)
        {
            _message.Warn("Выберите роли");
            return;
        }

        if (string.IsNullOrEmpty(selectedUser.Name))
        {
            _message.Warn("Введите логин");
            return;
        }
        if (!withChangePassword && string.IsNullOrEmpty(selectedUser.Password))
        {
            _message.Warn("Введите пароль");
            return;
        }

        // When an existing user is saved with the toggle off, Password is cleared, so any value
        // typed into the disabled field is discarded.
        if (withChangePassword && !changePassword)
        {
            selectedUser.Password = "";
        }

        // Only plus signs and outer whitespace are removed, so inner spaces or dashes make
        // TryParse fail and leave 0, which the range check then rejects.
        Int64 phoneNumber = 0;
        Int64.TryParse(selectedUser.Phone.Replace("+", "").Trim(), out phoneNumber);

        // Accepts only numbers strictly between 998000000000 and 999000000000, that is twelve
        // digits starting with 998, with 998000000000 itself excluded: +998901234567 becomes
        // 998901234567 and passes, while the eleven-digit 99890123456 fails.
        if (phoneNumber <= 998_000_000_000 || phoneNumber >= 999_000_000_000)
        {
            _message.Warn("Введите номер телефон");
            return;
        }


        // New and existing users both go through Update; whatever the response, the modal closes
        // and the list reloads, after a success message or the server's message.
        var response = await userApi.Update(selectedUser);

        if (response.IsSuccess)
        {
            _message.Success("Изменение успешно сохранено");
        }
        else
        {
            Notice.Show(response.Message);
        }
        _visible = false;
        LoadData();
        StateHasChanged();
    }

    /// <summary>
    /// Only hides the modal; selectedUser keeps its unsaved edits, but the next open replaces it
    /// with a fresh object.
    /// </summary>
    private void HandleCancel(MouseEventArgs e)
    {
        _visible = false;
        StateHasChanged();
    }

    /// <summary>
    /// Maps a role name to its RoleEnums description; names that do not parse, null included, give
    /// an empty string, which makes the table skip that role and leaves an empty label in the form.
    /// </summary>
    string getEnumDesc(string name)
    {
        RoleEnums userRole;
        if (Enum.TryParse(name, out userRole))
        {
            return userRole.ToDescription();
        }
        return "";
    }
}
