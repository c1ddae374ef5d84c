/*
 * Renders the whole client App through bUnit on a fresh TestApp per test and checks sign-in, the
 * menu shown for each role, the SMS code step, token expiry, logout and the admin host's sign-in.
 * TestApp supplies the fake browser's local storage and cookies, the navigation manager and the
 * in-memory store that the assertions read back. Most tests drive the sign-in form through
 * SignInThroughPage. The others seed a session with app.SignIn before rendering, so App starts out
 * authorised.
 */
using Bunit;
using ZenreZo.Client;

namespace ZenreZo.Tests;

public class ShellTests
{
    /// <summary>
    /// Fills the login and password inputs, found by their Russian placeholders, and clicks a
    /// button. It returns without waiting, so callers must use WaitForAssertion for the outcome of
    /// the asynchronous sign-in.
    /// </summary>
    private static IRenderedComponent<App> SignInThroughPage(TestApp app, string login, string password)
    {
        var cut = app.Render<App>();
        TestApp.Type(cut, "input[placeholder='Логин']", login);
        TestApp.Type(cut, "input[placeholder='Пароль']", password);
        TestApp.Click(cut, "button");
        return cut;
    }

    [Fact]
    public void Anonymous_user_sees_the_sign_in_page()
    {
        using var app = new TestApp();

        var cut = app.Render<App>();

        // The sign-in page appears only after the authentication state resolves, so the first
        // check waits and the later ones read the settled markup.
        cut.WaitForAssertion(() => Assert.Contains("Авторизация", cut.Markup));
        Assert.Contains("Войти", cut.Markup);
    }

    [Fact]
    public void Partner_signs_in_and_the_shell_shows_the_menu_of_the_roles_and_the_deposit()
    {
        using var app = new TestApp();

        var cut = SignInThroughPage(app, "director", "director123");

        // Waiting on the deposit figure covers the asynchronous sign-in. The role label, the menu
        // link and the stored token are then checked on the same markup.
        cut.WaitForAssertion(() => Assert.Contains("25,400,000", cut.Markup));
        Assert.Contains("Директор", cut.Markup);
        Assert.Contains("href=\"telegramSender\"", cut.Markup);
        // The token key in local storage is what the session rests on; the failing sign-in tests
        // assert that it is absent.
        Assert.True(app.Browser.LocalStorage.ContainsKey("token"));
    }

    [Fact]
    public void A_user_with_fewer_roles_sees_fewer_menu_items()
    {
        using var app = new TestApp();

        var cut = SignInThroughPage(app, "operator", "operator123");

        // The operator gets the transactions link but not the telegramSender or users links that a
        // wider role set would show.
        cut.WaitForAssertion(() => Assert.Contains("href=\"transactions\"", cut.Markup));
        Assert.Contains("Оператор", cut.Markup);
        Assert.DoesNotContain("href=\"telegramSender\"", cut.Markup);
        Assert.DoesNotContain("href=\"users\"", cut.Markup);
    }

    [Fact]
    public void Sms_user_is_asked_for_the_code_and_signs_in_with_it()
    {
        using var app = new TestApp();

        var cut = SignInThroughPage(app, "manager", "manager123");
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Код подтверждения']"));
        // After a correct password alone no token is stored yet, because the session starts only
        // once the code is accepted.
        Assert.False(app.Browser.LocalStorage.ContainsKey("token"));
        // Reads the code the store generated for park1's manager.
        var code = app.Store.Parks.Single(p => p.Domain == "park1").Users.Single(u => u.Login == "manager").SmsCode!;
        // Always types a code that differs from the real one: if the real code is "100000" it
        // types "100001", otherwise it types "100000". The error must be the code-specific one,
        // not the password one, which shows the form stayed on the code step.
        TestApp.Type(cut, "input[placeholder='Код подтверждения']", code == "100000" ? "100001" : "100000");
        TestApp.Click(cut, "button");
        cut.WaitForAssertion(() => Assert.Contains("Неверный код", cut.Markup));
        Assert.DoesNotContain("Неверный логин или пароль", cut.Markup);

        // Retyping the correct code into the same input completes sign-in, and the manager role
        // label appears.
        TestApp.Type(cut, "input[placeholder='Код подтверждения']", code);
        TestApp.Click(cut, "button");

        cut.WaitForAssertion(() => Assert.Contains("Менеджер", cut.Markup));
    }

    /// <summary>
    /// Both the empty-field case and the wrong-password case must show their own message and leave
    /// no token behind.
    /// </summary>
    [Theory]
    [InlineData("", "", "Пожалуйста заполните все поля")]
    [InlineData("director", "wrong", "Неверный логин или пароль")]
    public void Empty_fields_or_a_wrong_password_sign_nobody_in(string login, string password, string message)
    {
        using var app = new TestApp();

        var cut = SignInThroughPage(app, login, password);

        cut.WaitForAssertion(() => Assert.Contains(message, cut.Markup));
        Assert.False(app.Browser.LocalStorage.ContainsKey("token"));
    }

    [Fact]
    public void An_expired_token_counts_as_signed_out()
    {
        using var app = new TestApp();
        // SignIn is asynchronous and this test is synchronous, so the call is blocked on.
        app.SignIn().GetAwaiter().GetResult();
        // Keeps the token but overwrites the stored expiry with a past time, stored
        // JSON-serialised and hence wrapped in quotes; App must still treat the session as signed
        // out.
        app.Browser.LocalStorage["tokenExpireDate"] = "\"2020-01-01T00:00:00\"";

        var cut = app.Render<App>();

        cut.WaitForAssertion(() => Assert.Contains("Авторизация", cut.Markup));
    }

    [Fact]
    public void Logout_clears_the_token_and_shows_the_sign_in_page()
    {
        using var app = new TestApp();
        app.SignIn().GetAwaiter().GetResult();
        var cut = app.Render<App>();
        cut.WaitForAssertion(() => Assert.Contains("Директор", cut.Markup));

        // Navigation runs through InvokeAsync so that the route change happens on the renderer's
        // dispatcher.
        cut.InvokeAsync(() => app.Navigation.NavigateTo("/logout"));

        cut.WaitForAssertion(() => Assert.Contains("Авторизация", cut.Markup));
        Assert.False(app.Browser.LocalStorage.ContainsKey("token"));
    }

    [Fact]
    public void Main_admin_signs_in_on_the_admin_host_and_goes_to_the_parks()
    {
        // On the admin.localhost host, App shows a separate admin sign-in form with English
        // placeholders.
        using var app = new TestApp("admin.localhost");
        var cut = app.Render<App>();

        TestApp.Type(cut, "input[placeholder='Username']", "admin");
        TestApp.Type(cut, "input[placeholder='Password']", "admin123");
        TestApp.Click(cut, "button");

        cut.WaitForAssertion(() => Assert.EndsWith("/parks", app.Navigation.Uri));
        // The admin session is kept in the loginData cookie as JSON that carries the UserName.
        Assert.Contains("\"UserName\":\"admin\"", app.Browser.Cookies["loginData"]);
        cut.WaitForAssertion(() => Assert.Contains("Статистика", cut.Markup));
    }

    [Fact]
    public void Main_admin_with_a_wrong_password_gets_the_sign_in_error()
    {
        using var app = new TestApp("admin.localhost");
        var cut = app.Render<App>();

        TestApp.Type(cut, "input[placeholder='Username']", "admin");
        TestApp.Type(cut, "input[placeholder='Password']", "bad");
        TestApp.Click(cut, "button");

        cut.WaitForAssertion(() => Assert.Contains("Ошибка при входе", cut.Markup));
        // A failed admin sign-in must not write the loginData cookie.
        Assert.False(app.Browser.Cookies.ContainsKey("loginData"));
    }
}
