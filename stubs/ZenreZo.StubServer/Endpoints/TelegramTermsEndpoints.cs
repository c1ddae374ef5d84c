/*
 * Maps the newsletter and terms endpoints onto the shared Store, and takes the store's lock for
 * most reads and changes of park data. Each uploaded image gets a random file name and an
 * /uploads/ URL, which the GET route serves back as PNG or else as JPEG. SendPost finds the park
 * from a partner token, or from TaxiParkId when a main admin calls, and SendPostToAll records the
 * post for every active park. A terms document is found by its key and turns Expired when it is
 * read unsigned after its ExpireDate. Sign stores the four signature fields only when the domain
 * matches the document's own park, case-insensitively. OfferPdf writes a one-page PDF by hand and
 * lists each object's offset in the xref table.
 */
using System.Text;
using System.Text.Json;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.AlvilorAdmin;
using ZenreZo.Library.Models.ApiModels.Terms;
using static ZenreZo.StubServer.Store;

namespace ZenreZo.StubServer;

/// <summary>
/// The park's newsletter and the terms of use. The Telegram bot is not rebuilt: uploaded images are
/// kept in memory and served back, and a sent post is only recorded for its park. The terms
/// documents of each park come from the seed file and are signed here; the signing device is
/// answered in the browser by the script served at /signing-device.js.
/// </summary>
public static class TelegramTermsEndpoints
{
    private static readonly string[] ImageTypes = { ".png", ".jpg", ".jpeg", ".jfif" };

    public static void MapTelegramTermsEndpoints(this WebApplication app)
    {
        app.MapPost("/api/AlvilorAdmin/UploadImages", async (HttpContext ctx, Store store) =>
        {
            if (store.Caller(ctx) == null)
                return Results.Json(Fail<List<string>>("Не авторизован"));
            var files = ctx.Request.HasFormContentType ? (await ctx.Request.ReadFormAsync()).Files : null;
            if (files == null || files.Count == 0)
                return Results.Json(Fail<List<string>>("Нет файлов"));
            var notImage = files.FirstOrDefault(f => !ImageTypes.Contains(Path.GetExtension(f.FileName).ToLowerInvariant()));
            if (notImage != null)
                return Results.Json(Fail<List<string>>($"Файл {notImage.FileName} не является изображением"));
            var urls = new List<string>();
            foreach (var file in files)
            {
                using var stream = new MemoryStream();
                await file.CopyToAsync(stream);
                var name = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName).ToLowerInvariant();
                lock (store) store.Uploads[name] = stream.ToArray();
                urls.Add("/uploads/" + name);
            }
            return Results.Json(Ok(urls, urls.Count));
        });

        app.MapGet("/uploads/{name}", (string name, Store store) =>
        {
            lock (store)
                return store.Uploads.TryGetValue(name, out var bytes)
                    ? Results.File(bytes, name.EndsWith(".png") ? "image/png" : "image/jpeg")
                    : Results.NotFound();
        });

        // A park user posts to the token's park; the main admin names the park by TaxiParkId.
        app.MapPost("/api/AlvilorAdmin/SendPost", (TelegramPostRequest request, HttpContext ctx, Store store) =>
        {
            lock (store)
            {
                var park = request.TaxiParkId == Guid.Empty
                    ? store.PartnerSession(ctx)?.Park
                    : store.Admin(store.Caller(ctx)) != null ? store.Parks.FirstOrDefault(p => p.Id == request.TaxiParkId) : null;
                if (park == null)
                    return Results.Json(Fail<bool>("Таксопарк не найден"));
                if (IsEmpty(request))
                    return Results.Json(Fail<bool>("Пустое сообщение"));
                Record(park, request);
                return Results.Json(Ok(true));
            }
        });

        app.MapPost("/api/AlvilorAdmin/SendPostToAll", (TelegramPostRequest request, HttpContext ctx, Store store) =>
        {
            lock (store)
            {
                if (store.Admin(store.Caller(ctx)) == null)
                    return Results.Json(Fail<bool>("Не авторизован"));
                if (IsEmpty(request))
                    return Results.Json(Fail<bool>("Пустое сообщение"));
                var parks = store.Parks.Where(p => p.IsActive).ToList();
                parks.ForEach(p => Record(p, request));
                return Results.Json(Ok(true, parks.Count));
            }
        });

        app.MapGet("/api/AlvilorAdmin/GetMessages", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Posts.OrderByDescending(p => p.SendStart).ToList(), s.Park.Posts.Count))));

        app.MapGet("api/Terms/GetSignedDocuments", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Documents.Where(d => d.SignDate != null).ToList()))));

        app.MapGet("api/Terms/Download", (Store store) =>
            Results.File(OfferPdf(store.OfferLines), "application/pdf", "offer.pdf"));

        app.MapGet("api/Terms/GetByKey", (Guid key, Store store) =>
        {
            lock (store)
            {
                var doc = store.Parks.SelectMany(p => p.Documents).FirstOrDefault(d => d.Key == key);
                return doc == null ? Results.Json(Fail<SignKeyResponse>("Документ не найден")) : Results.Json(Ok(Current(doc)));
            }
        });

        app.MapPost("api/Terms/Sign", (SignDocumentRequest request, Store store) =>
        {
            lock (store)
            {
                var park = store.Parks.FirstOrDefault(p => p.Documents.Any(d => d.Key == request.Key));
                var doc = park?.Documents.First(d => d.Key == request.Key);
                if (park == null || doc == null)
                    return Results.Json(Fail<bool>("Документ не найден"));
                if (!string.Equals(park.Domain, request.domain, StringComparison.OrdinalIgnoreCase))
                    return Results.Json(Fail<bool>("Документ выдан другому таксопарку"));
                if (Current(doc).ContractStatus == ContractStatus.Signed)
                    return Results.Json(Fail<bool>("Документ уже подписан"));
                if (doc.ContractStatus == ContractStatus.Expired)
                    return Results.Json(Fail<bool>("Срок действия ссылки истёк"));
                if (new[] { request.Pkcs7_64, request.Signer_serial_number, request.Signature_hex, request.Owner }.Any(string.IsNullOrWhiteSpace))
                    return Results.Json(Fail<bool>("Нет данных подписи"));
                doc.Pkcs7_64 = request.Pkcs7_64;
                doc.SignSerialNumber = request.Signer_serial_number;
                doc.SignatureHex = request.Signature_hex;
                doc.Owner = request.Owner;
                doc.SignDate = DateTime.Now;
                doc.ContractStatus = ContractStatus.Signed;
                park.TermsAccepted = true;
                return Results.Json(Ok(true));
            }
        });

        // The signing device's stand-in, with the seeded device (serial and owner) written into it.
        app.MapGet("/signing-device.js", (Store store) => Results.Text($$"""
            // Stand-in for the signing device: the hardware e-signature key that signs a terms document
            // in the browser. The app calls signDocument(keyGuid) and sends the four fields it returns in
            // SignDocumentRequest. Served by the stand-in server (stubs/ZenreZo.StubServer) with the
            // device from its seed file; nothing here is a real signature.
            window.signingDevice = {{JsonSerializer.Serialize(store.SigningDevice)}};

            window.signDocument = async function (keyGuid) {
                const text = String(keyGuid);
                const hash = await crypto.subtle.digest("SHA-256", new TextEncoder().encode(text));
                return {
                    pkcs7_64: btoa(text),
                    serial: window.signingDevice.SerialNumber,
                    signatureHex: Array.from(new Uint8Array(hash), b => b.toString(16).padStart(2, "0")).join(""),
                    owner: window.signingDevice.Owner
                };
            };
            """, "text/javascript"));
    }

    private static bool IsEmpty(TelegramPostRequest request) =>
        string.IsNullOrWhiteSpace(request.Message) && (request.ImagePaths == null || request.ImagePaths.Count == 0);

    private static void Record(Park park, TelegramPostRequest request)
    {
        var now = DateTime.Now;
        park.Posts.Add(new TelegramPostsDTO
        {
            Id = park.Posts.Count == 0 ? 1 : park.Posts.Max(p => p.Id) + 1,
            Message = request.Message ?? "",
            Imgs = request.ImagePaths?.ToList() ?? new(),
            SendStart = now,
            SendEnd = now
        });
    }

    /// <summary>An unsigned document past its expiry date turns Expired.</summary>
    private static SignKeyResponse Current(SignKeyResponse doc)
    {
        if (doc.SignDate == null && doc.ExpireDate < DateTime.Now)
            doc.ContractStatus = ContractStatus.Expired;
        return doc;
    }

    /// <summary>A one-page PDF of the given lines (ASCII, Helvetica): the offer, a certificate.</summary>
    public static byte[] OfferPdf(IEnumerable<string> lines)
    {
        var text = new StringBuilder("BT /F1 12 Tf 50 790 Td 18 TL\n");
        foreach (var line in lines)
            text.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
        text.Append("ET");
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            $"<< /Length {text.Length} >>\nstream\n{text}\nendstream"
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets)
            pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}

/// <summary>The park's sent posts and its terms-of-use documents.</summary>
public partial class Park
{
    public List<TelegramPostsDTO> Posts { get; set; } = new();
    public List<SignKeyResponse> Documents { get; set; } = new();
}

public partial class Store
{
    /// <summary>The signing device the browser stand-in answers with.</summary>
    public SigningDevice SigningDevice { get; set; } = new();
    /// <summary>The text of the offer file (ASCII lines).</summary>
    public List<string> OfferLines { get; set; } = new();
    /// <summary>Uploaded images by file name, served under /uploads/.</summary>
    public Dictionary<string, byte[]> Uploads { get; } = new();
}

public class SigningDevice
{
    public string SerialNumber { get; set; } = "";
    public string Owner { get; set; } = "";
}
