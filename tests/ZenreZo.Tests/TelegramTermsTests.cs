/*
 * Tests the Telegram newsletter page and the terms-signing flow against TestApp's in-memory store,
 * checking both the rendered markup and what the store records. Tests that sign or send replace
 * IJSRuntime with the nested Browser wrapper before anything is rendered. The wrapper answers
 * signDocument with a fixed signature and passes every other JavaScript call to the fake browser.
 * On the offer.localhost host, links carry the park domain and a document key in the path.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using ZenreZo.Client;
using ZenreZo.Client.Pages.TelegramSender;
using ZenreZo.Client.Pages.TermsConditions.SigningPage;
using ZenreZo.Library.Enums;

namespace ZenreZo.Tests;

public class TelegramTermsTests
{
    /// <summary>
    /// The key of park1's document that the signing tests look up. The unknown-key case in the
    /// theory below differs from it in one group only.
    /// </summary>
    private static readonly Guid Park1Key = Guid.Parse("7d3f9a2c-1111-4c0e-8b6a-0000000000a1");

    /// <summary>
    /// Uploads, sends and signing complete asynchronously, so their assertions wait up to this
    /// long.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// The wrapper is registered before SignIn and Render so that the page is built with it.
    /// </summary>
    private static async Task<IRenderedComponent<TelegramSenderPage>> OpenSender(TestApp app)
    {
        app.Services.AddSingleton<IJSRuntime>(new Browser(app.Browser));
        await app.SignIn();
        return app.Render<TelegramSenderPage>();
    }

    [Fact]
    public async Task Newsletter_sends_text_and_images_to_the_park_and_lists_it_in_the_history()
    {
        using var app = new TestApp();
        var cut = await OpenSender(app);
        var posts = app.Store.FindPark("park1")!.Posts;
        var before = posts.Count;

        // The preview image must appear before the text is typed, so that the send includes the
        // image.
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[] { 0x89, 0x50, 0x4e, 0x47 }, "photo.png"));
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll(".image-container img")), Wait);
        TestApp.Type(cut, "textarea", "Новый график выплат");
        // The button is looked up at click time through the delegate, after earlier renders have
        // settled.
        TestApp.Click(cut, () => cut.FindAll("button").Single(b => b.TextContent.Contains("Отправить")));

        // posts is the store's live collection, so its count grows once the send completes.
        cut.WaitForAssertion(() => Assert.Equal(before + 1, posts.Count), Wait);
        var post = posts.Last();
        Assert.Equal("Новый график выплат", post.Message);
        // Exactly one image is stored, and its path lies under /uploads/.
        Assert.StartsWith("/uploads/", Assert.Single(post.Imgs));

        // The history tab must list the new post in its table.
        TestApp.Click(cut, () => cut.FindAll(".my-tab-item").Single(t => t.TextContent.Contains("История")));
        cut.WaitForAssertion(() => Assert.Contains("Новый график выплат", cut.Find(".ant-table").TextContent), Wait);
    }

    [Fact]
    public async Task Newsletter_does_not_send_an_empty_text_even_with_images()
    {
        using var app = new TestApp();
        var cut = await OpenSender(app);
        var before = app.Store.FindPark("park1")!.Posts.Count;
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[] { 0x89, 0x50, 0x4e, 0x47 }, "photo.png"));
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll(".image-container img")), Wait);

        // No text is typed. The count is checked at once with no wait, and it must still equal the
        // earlier count.
        TestApp.Click(cut, () => cut.FindAll("button").Single(b => b.TextContent.Contains("Отправить")));

        Assert.Equal(before, app.Store.FindPark("park1")!.Posts.Count);
    }

    [Fact]
    public void Offer_link_signs_the_park_document_with_the_signing_device()
    {
        using var app = new TestApp("offer.localhost");
        app.Services.AddSingleton<IJSRuntime>(new Browser(app.Browser));
        // The path, made of domain, key and a trailing segment, is set before rendering so that
        // App reads it when it starts.
        app.Navigation.NavigateTo($"/park1/{Park1Key}/x");
        var cut = app.Render<App>();

        TestApp.Click(cut, () => cut.FindAll("button").Single(b => b.TextContent.Contains("Подписать")));

        var park = app.Store.FindPark("park1")!;
        var doc = park.Documents.Single(d => d.Key == Park1Key);
        // The signer name and serial come from the wrapper's fixed JSON. Signing also marks the
        // park's terms as accepted.
        cut.WaitForAssertion(() => Assert.Contains("Кем подписан: КАРИМОВ АНВАР", cut.Markup), Wait);
        Assert.Equal(ContractStatus.Signed, doc.ContractStatus);
        Assert.NotNull(doc.SignDate);
        Assert.Equal("7A1C0F3E", doc.SignSerialNumber);
        Assert.True(park.TermsAccepted);
    }

    [Fact]
    public async Task Signing_page_signs_the_document_for_the_park_of_the_host()
    {
        using var app = new TestApp();
        app.Services.AddSingleton<IJSRuntime>(new Browser(app.Browser));
        await app.SignIn();
        // SigningPage is rendered on its own, with code set to park1's key; the park comes from
        // the default host.
        var cut = app.Render<SigningPage>(p => p.Add(c => c.code, Park1Key.ToString()));

        TestApp.Click(cut, () => cut.FindAll("button").Single(b => b.TextContent.Contains("Подписать")));

        cut.WaitForAssertion(() => Assert.Contains("Дата подписания", cut.Markup), Wait);
        Assert.True(app.Store.FindPark("park1")!.TermsAccepted);
    }

    /// <summary>
    /// A missing key segment or a key that is not a Guid gets the get-a-link message. A well-formed
    /// key that is absent from the store gets document-not-found. Every case shows no-access and no
    /// sign button.
    /// </summary>
    [Theory]
    [InlineData("/park1", "Получите ссылку для подписания условий использования")]
    [InlineData("/park1/not-a-key/x", "Получите ссылку для подписания условий использования")]
    [InlineData("/park1/7d3f9a2c-9999-4c0e-8b6a-0000000000a1/x", "Документ не найден")]
    public void Offer_host_refuses_a_malformed_link_or_an_unknown_key(string path, string text)
    {
        using var app = new TestApp("offer.localhost");
        app.Navigation.NavigateTo(path);
        var cut = app.Render<App>();

        cut.WaitForAssertion(() => Assert.Contains(text, cut.Markup), Wait);
        Assert.Contains("Нет доступа", cut.Markup);
        Assert.DoesNotContain("Подписать", cut.Markup);
    }

    /// <summary>
    /// The fake browser with the signing device plugged in (signDocument answers); every other call
    /// goes to the fake browser.
    /// </summary>
    private class Browser(FakeBrowser browser) : IJSRuntime
    {
        /// <summary>
        /// Delegates to the cancellable overload, so both entry points share one routing rule.
        /// </summary>
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) => InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
        {
            // Only signDocument is intercepted; all other identifiers reach the fake browser
            // unchanged.
            if (identifier != "signDocument")
                return browser.InvokeAsync<TValue>(identifier, cancellationToken, args);
            var json = $$"""{"pkcs7_64":"a2V5","serial":"7A1C0F3E","signatureHex":"ab12","owner":"КАРИМОВ АНВАР"}""";
            // Web serializer defaults bind the camelCase fields to whatever TValue the caller
            // requests. The result is returned as an already completed ValueTask.
            return new ValueTask<TValue>(System.Text.Json.JsonSerializer.Deserialize<TValue>(json, new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web))!);
        }
    }
}
