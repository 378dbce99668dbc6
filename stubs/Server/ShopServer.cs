// Stand-in for the shop's REST server and web site (not served here): the api/v1.6 routes the app's
// clients call (src/Swagger, src/Services/FileUploadManager.cs), the web cache of
// src/Repositories/CacheRestClient.cs, the pages the app opens under WebUrl and BackendApiUrl, the
// LiqPay checkout page (which never reports a payment) and the images the catalogue refers to.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.ShopServer
{
    /// <summary>
    /// Builds the shop server: `--urls` (default http://127.0.0.1:5080), `--seed` (default
    /// seed.json beside the assembly).
    /// </summary>
    public static class ShopServer
    {
        private const string Api = "/api/v1.6";

        private static readonly string[] UrlProperties = { "imageUrl", "imageUrls", "logoUrl" };

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }

            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var store = new ShopStore(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var app = builder.Build();

            app.Use(async (context, next) =>
            {
                try
                {
                    await next();
                }
                catch (ShopException ex)
                {
                    await WriteJsonAsync(context, ex.StatusCode, ex.Body);
                }
                catch (JsonException ex)
                {
                    await WriteJsonAsync(context, 400, new { error = ex.Message });
                }
            });

            app.MapGet("/", () => Results.Text("Renrador shop server stand-in"));
            app.MapGet("/health", () => Results.Text("ok"));
            app.MapGet("/images/{name}", (string name) => Results.Bytes(Png(name), "image/png"));

            app.MapGet(Api + "/products/categories", (HttpContext c) => Json(c, store.Categories));
            app.MapGet(Api + "/products/{countryCode}", (HttpContext c, string countryCode) => Json(c, store.ProductsOf(countryCode)));
            app.MapGet(Api + "/products/id/{id:int}", (HttpContext c, int id) => Json(c, store.Product(id)));
            app.MapGet(Api + "/deliveries/countries", (HttpContext c) => Json(c, store.Countries));
            app.MapGet(Api + "/deliveries/{countryCode}", (HttpContext c, string countryCode) => Json(c, store.DeliveriesOf(countryCode)));
            app.MapPost(Api + "/deliveries/{countryCode}", async (HttpContext c, string countryCode) =>
            {
                await ReadAsync<DeliveryAddressViewModel>(c);
                return Json(c, store.DeliveriesOf(countryCode));
            });
            app.MapGet(Api + "/deliveries/{latitude:double}/{longitude:double}", (HttpContext c, double latitude, double longitude, int? radiusKm) =>
                Json(c, store.DeliveriesNear(latitude, longitude, radiusKm ?? 20)));
            app.MapGet(Api + "/deliveries/id/{id:int}", (HttpContext c, int id) => Json(c, store.Delivery(id)));
            app.MapGet(Api + "/paymenttypes/{countryCode}", (HttpContext c, string countryCode) => Json(c, store.PaymentTypesOf(countryCode)));
            app.MapGet(Api + "/version", (HttpContext c) => Json(c, store.Version(BaseUrl(c))));
            app.MapPost(Api + "/temporaryusers", async (HttpContext c) =>
            {
                store.SaveUser(await ReadAsync<UpdateUserViewModel>(c));
                return Results.Ok();
            });

            app.MapPost(Api + "/orders", async Task<IResult> (HttpContext c) => Json(c, store.CreateOrder(await ReadAsync<OrderViewModel>(c))));
            app.MapGet(Api + "/orders/{orderId:int}/{userId}", (HttpContext c, int orderId, string userId) =>
            {
                var order = store.FindOrder(orderId, userId);
                return Json(c, order == null ? null : new OrderPreviewResultViewModel { Status = PreviewStatus(order.Status) });
            });
            app.MapPut(Api + "/orders/updatepaymenttype", async Task<IResult> (HttpContext c) =>
                Json(c, store.UpdatePaymentType(await ReadAsync<UpdatePaymentTypeViewModel>(c))));
            app.MapPut(Api + "/orders/updateorderstatus", async Task<IResult> (HttpContext c) =>
                Json(c, store.UpdateStatus(await ReadAsync<UpdateOrderStatusViewModel>(c))));
            app.MapPut(Api + "/orders/updatepaymentreference", async (HttpContext c) =>
            {
                store.UpdatePaymentReference(await ReadAsync<UpdatePaymentReferenceViewModel>(c));
                return Results.Ok();
            });

            app.MapPost(Api + "/files", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                var file = form.Files["UploadedFile"];
                string id = form["Id"];
                if (file == null || string.IsNullOrEmpty(id))
                {
                    throw new ShopException(400, new { error = "Id and UploadedFile are required." });
                }

                var content = new MemoryStream();
                await file.CopyToAsync(content);
                if (long.TryParse(form["Length"], out var length) && length != content.Length)
                {
                    throw new ShopException(400, new { error = $"Length {length} but {content.Length} bytes were sent." });
                }

                store.SaveFile(form["UserId"], id, new StoredFile { Name = form["Name"], ParentId = form["ParentId"], Content = content.ToArray() });
                return Json(c, new UploadFileResponseViewModel());
            }).DisableAntiforgery();
            app.MapDelete(Api + "/files/{fileId}/{userId}", (string fileId, string userId) =>
                store.DeleteFile(userId, fileId) ? Results.Ok() : Results.NotFound());

            app.MapGet("/cache/{region}/{lang}/api/v1.6/{**url}", (HttpContext c, string url) =>
            {
                const string suffix = "/data.json";
                if (url == null || !url.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                {
                    return Results.NotFound();
                }

                var path = url.Substring(0, url.Length - suffix.Length).ToLowerInvariant().Split('/');
                object data = path switch
                {
                    ["products", "categories"] => store.Categories,
                    ["products", var code] => store.ProductsOf(code),
                    ["deliveries", "countries"] => store.Countries,
                    ["deliveries", var code] => store.DeliveriesOf(code),
                    ["paymenttypes", var code] => store.PaymentTypesOf(code),
                    ["version"] => store.Version(BaseUrl(c)),
                    _ => null
                };
                return Json(c, data);
            });

            app.MapGet("/download", (HttpContext c) => Page(c, "Download the app", null));
            app.MapGet("/{region:length(2)}/{lang:length(2)}/about", (HttpContext c) => Page(c, "About us", null));
            app.MapGet("/{region:length(2)}/{lang:length(2)}/deliveries", (HttpContext c) => Page(c, "Delivery", null));
            app.MapGet("/{region:length(2)}/{lang:length(2)}/useragreement", (HttpContext c) => Page(c, "User agreement", null));
            app.MapGet("/{region:length(2)}/{lang:length(2)}/prices/{**rest}", (HttpContext c) => Page(c, "Prices", null));
            app.MapGet("/{region:length(2)}/{lang:length(2)}/orders/{orderId:int}/{userId}", (HttpContext c, int orderId, string userId) =>
            {
                var order = store.FindOrder(orderId, userId);
                return order == null
                    ? Page(c, "Order not found", null, 404)
                    : Page(c, $"Order {orderId}", OrderHtml(order));
            });
            app.MapGet("/{region:length(2)}/{lang:length(2)}/payments/ligpay/{orderId:int}/{userId}", (HttpContext c, int orderId, string userId) =>
            {
                var order = store.FindOrder(orderId, userId);
                if (order == null)
                {
                    return Page(c, "Order not found", null, 404);
                }

                var back = c.Request.Path.Value.TrimEnd('/') + "/Status/returned";
                return Page(c, "LiqPay checkout", OrderHtml(order)
                    + "<p>Payment status: not paid. Card payments are not taken here.</p>"
                    + $"<p><a href=\"{WebUtility.HtmlEncode(back)}\">Back to the shop</a></p>");
            });
            app.MapGet("/{region:length(2)}/{lang:length(2)}/payments/ligpay/{orderId:int}/{userId}/status/{status}", (HttpContext c, string status) =>
                Page(c, "Payment " + status, null));

            return app;
        }

        private static string BaseUrl(HttpContext context)
        {
            return $"{context.Request.Scheme}://{context.Request.Host}{context.Request.PathBase}";
        }

        /// <summary>
        /// The value as the app's JSON (camelCase, enums as strings), with image paths made absolute
        /// against the request's base URL; 404 when there is no value.
        /// </summary>
        private static IResult Json(HttpContext context, object value)
        {
            if (value == null)
            {
                return Results.NotFound();
            }

            var token = (JContainer)JToken.FromObject(value);
            var baseUrl = BaseUrl(context);
            foreach (var url in token.Descendants().OfType<JValue>().Where(IsRelativeUrl).ToList())
            {
                url.Value = baseUrl + url.Value;
            }

            return Results.Text(token.ToString(Formatting.None), "application/json", Encoding.UTF8);
        }

        private static bool IsRelativeUrl(JValue value)
        {
            var property = value.Parent as JProperty ?? value.Parent?.Parent as JProperty;
            return value.Value is string text && text.StartsWith("/") && property != null && UrlProperties.Contains(property.Name);
        }

        private static async Task WriteJsonAsync(HttpContext context, int statusCode, object body)
        {
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(body));
        }

        private static async Task<T> ReadAsync<T>(HttpContext context)
        {
            using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
            }
        }

        /// <summary>
        /// The preview enum has no WaitingForFiles/OrderHasAllFiles; they read as the older names.
        /// </summary>
        private static OrderPreviewResultViewModelStatus PreviewStatus(UpdateOrderStatusViewModelOrderStatus status)
        {
            return status switch
            {
                UpdateOrderStatusViewModelOrderStatus.WaitingForFiles => OrderPreviewResultViewModelStatus.NotAllPhotoUploaded,
                UpdateOrderStatusViewModelOrderStatus.OrderHasAllFiles => OrderPreviewResultViewModelStatus.PhotoUploaded,
                _ => (OrderPreviewResultViewModelStatus)(int)status
            };
        }

        private static string OrderHtml(StoredOrder order)
        {
            var r = order.Result;
            return FormattableString.Invariant($"<p>Order {r.OrderId}, status: {order.Status}</p><table>")
                + FormattableString.Invariant($"<tr><td>Delivery</td><td>{r.DeliveryCost:0.00} {order.Currency}</td></tr>")
                + FormattableString.Invariant($"<tr><td>Packing</td><td>{r.PackingCost:0.00} {order.Currency}</td></tr>")
                + FormattableString.Invariant($"<tr><td>Payment fee</td><td>{r.ExtraFeeCost:0.00} {order.Currency}</td></tr>")
                + FormattableString.Invariant($"<tr><td>Total</td><td>{r.TotalCost:0.00} {order.Currency}</td></tr></table>");
        }

        /// <summary>
        /// A page of the shop's site; one of a country and language ends in links to the site's
        /// other pages and to one outside it.
        /// </summary>
        private static IResult Page(HttpContext context, string title, string bodyHtml, int statusCode = 200)
        {
            var site = Regex.Match(context.Request.Path.Value, "^/[a-z]{2}/[a-z]{2}/", RegexOptions.IgnoreCase);
            if (site.Success)
            {
                bodyHtml += $"<p><a href=\"{site.Value}about\">About us</a> <a href=\"{site.Value}deliveries\">Delivery and payment</a> "
                    + $"<a href=\"https://www.example.org/prints?ref={BaseUrl(context)}\">Photo tips</a></p>";
            }

            var html = $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head>"
                + $"<body><h1>{WebUtility.HtmlEncode(title)}</h1><p>{WebUtility.HtmlEncode(context.Request.Path.Value)}</p>{bodyHtml}</body></html>";
            return Results.Content(html, "text/html", Encoding.UTF8, statusCode);
        }

        /// <summary>
        /// A 16x16 PNG of one colour taken from the name.
        /// </summary>
        private static byte[] Png(string name)
        {
            const int size = 16;
            var hash = name.Aggregate(17u, (h, ch) => h * 31 + ch);
            var raw = new byte[size * (size * 3 + 1)];
            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var i = y * (size * 3 + 1) + 1 + x * 3;
                    raw[i] = (byte)hash;
                    raw[i + 1] = (byte)(hash >> 8);
                    raw[i + 2] = (byte)(hash >> 16);
                }
            }

            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            WriteChunk(png, "IHDR", new byte[] { 0, 0, 0, size, 0, 0, 0, size, 8, 2, 0, 0, 0 });
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            stream.Write(BigEndian((uint)data.Length), 0, 4);
            stream.Write(typed, 0, typed.Length);
            stream.Write(BigEndian(Crc32(typed)), 0, 4);
        }

        private static byte[] BigEndian(uint value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static uint Crc32(IEnumerable<byte> bytes)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }

            return ~crc;
        }
    }
}
