// Stand-in for the water supply department's web service (the service behind App.Method_Name): same endpoints, keys and cipher.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace WaterBillingService
{
    public class Program
    {
        public static void Main(string[] args) => Create(null).Run();

        /// <summary>The configured service, not started; <paramref name="url"/> null means the Urls of appsettings.json.</summary>
        public static WebApplication Create(string url)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            if (!string.IsNullOrEmpty(url)) builder.WebHost.UseUrls(url);
            var settings = builder.Configuration;
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Limits.MaxRequestBodySize = settings.GetValue("MaxRequestBodySize", 16L << 20));
            var cipher = new Cipher(settings["CipherKey"]);
            string accessId = settings["AccessId"], accessKey = settings["AccessKey"];
            var service = new Service(LoadStore());

            var app = builder.Build();
            app.Run(async context => await Respond(context, service, cipher, accessId, accessKey));
            return app;
        }

        static async Task Respond(HttpContext context, Service service, Cipher cipher, string accessId, string accessKey)
        {
            var path = context.Request.Path.Value?.TrimEnd('/') ?? "";
            var endpoint = path[(path.LastIndexOf('/') + 1)..];
            if (!HttpMethods.IsPost(context.Request.Method)) { context.Response.StatusCode = StatusCodes.Status405MethodNotAllowed; return; }
            if (!service.Knows(endpoint)) { context.Response.StatusCode = StatusCodes.Status404NotFound; return; }

            string body;
            using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8)) body = await reader.ReadToEndAsync();
            var form = new Form(body, cipher);
            if (string.IsNullOrEmpty(accessId) || form["cAccessID"] != accessId || form["cAccessKey"] != accessKey)
            {
                context.Response.StatusCode = StatusCodes.Status403Forbidden;
                return;
            }
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.Body.WriteAsync(service.Handle(endpoint, form).ToJson(cipher));
        }

        static Store LoadStore()
        {
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("seed.json");
            return JsonSerializer.Deserialize<Store>(stream, new JsonSerializerOptions { PropertyNameCaseInsensitive = true, IncludeFields = true });
        }
    }
}
