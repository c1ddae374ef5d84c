using Bunit;
using ZenreZo.Client;

namespace ZenreZo.Tests;

public class ShellTests
{
    [Fact]
    public void Anonymous_user_sees_the_sign_in_page()
    {
        using var app = new TestApp();

        var cut = app.Render<App>();

        cut.WaitForAssertion(() => Assert.Contains("Авторизация", cut.Markup));
        Assert.Contains("Войти", cut.Markup);
    }
}
