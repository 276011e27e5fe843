// Stand-in for the utility's back end, its bank gateway and the SMS gateway that the app calls
// through ApiService: one ASP.NET Core minimal API on 127.0.0.1, state in memory seeded from
// datos.json. Started by Program (command line) or in-process by the tests (ServidorPrueba.Start).
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace Server
{
    /// <summary>
    /// A running server: Url is its base address ("http://127.0.0.1:PORT/"), to which all of the
    /// app's hosts (ApiHost, ApiHostMitevik, ApiHostSyriVia and the SMS gateway) point.
    /// </summary>
    public sealed class ServidorPrueba : IDisposable
    {
        private readonly WebApplication app;

        public string Url { get; }
        public Estado Estado { get; }

        private ServidorPrueba(WebApplication app, Estado estado, string url)
        {
            this.app = app;
            Estado = estado;
            Url = url;
        }

        /// <summary>Starts a server on 127.0.0.1:port (0 = a free port, reported in Url).</summary>
        public static ServidorPrueba Start(int port = 0)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
            builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Server", LogLevel.Information)
                .AddSimpleConsole(o => { o.SingleLine = true; o.TimestampFormat = "HH:mm:ss "; });
            builder.Services.Configure<ConsoleLifetimeOptions>(o => o.SuppressStatusMessages = true);
            var app = builder.Build();
            var estado = Estado.Cargar(app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("Server"));

            // The app glues hosts and route pieces into doubled slashes ("//API/...//..."):
            // collapse them. The routes of ApiService's mended members (the push token, the
            // payments without login) are matched by their last segments, whatever their prefix.
            app.Use((c, next) =>
            {
                var ruta = Regex.Replace(c.Request.Path.Value ?? "/", "/{2,}", "/");
                foreach (var sufijo in new[] { "/Notification/UpdateToken", "/Pago/DocSinLogeadoAporte", "/Pago/DocSinLogeado" })
                {
                    if (ruta.EndsWith(sufijo, StringComparison.OrdinalIgnoreCase)) ruta = sufijo;
                }
                c.Request.Path = ruta;
                return next(c);
            });
            app.UseRouting();
            Rutas.Mapear(app, estado);
            Pagos.Mapear(app, estado);
            Formularios.Mapear(app, estado);
            app.StartAsync().GetAwaiter().GetResult();

            var direccion = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new ServidorPrueba(app, estado, direccion.TrimEnd('/') + "/");
        }

        public Task EsperarFinAsync() => app.WaitForShutdownAsync();

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }
    }

    /// <summary>One request as the routes see it: raw query values, the body as JSON or form.</summary>
    public sealed class Peticion
    {
        public static readonly JsonSerializerOptions Opciones = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            PropertyNamingPolicy = null,
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public HttpContext Ctx;
        public string Crudo = "";
        public IFormCollection Form;

        public string Base => Ctx.Request.Scheme + "://" + Ctx.Request.Host + "/";

        public JsonNode Cuerpo => string.IsNullOrWhiteSpace(Crudo) ? null : JsonNode.Parse(Crudo);

        /// <summary>
        /// A query value as the app wrote it: the app never encodes, so '+' stays '+' (e-mails)
        /// and only the %-escapes HttpClient adds (spaces) are undone.
        /// </summary>
        public string Q(string nombre)
        {
            foreach (var par in (Ctx.Request.QueryString.Value ?? "").TrimStart('?').Split('&'))
            {
                var i = par.IndexOf('=');
                if (string.Equals(Uri.UnescapeDataString(i < 0 ? par : par.Substring(0, i)), nombre, StringComparison.OrdinalIgnoreCase))
                {
                    return i < 0 ? "" : Uri.UnescapeDataString(par.Substring(i + 1));
                }
            }
            return null;
        }

        public static IResult Error(int codigo, string mensaje) => Results.Json(new { Mensaje = mensaje }, Opciones, statusCode: codigo);

        /// <summary>A reply written as is (the app reads some replies as raw text).</summary>
        public static IResult Texto(string texto, int codigo = 200) => Results.Text(texto, "application/json; charset=utf-8", statusCode: codigo);

        public string R(string nombre) => Ctx.Request.RouteValues[nombre]?.ToString();

        public static async Task Atender(HttpContext c, Estado estado, Func<Peticion, object> ruta)
        {
            var p = new Peticion { Ctx = c };
            if (c.Request.HasFormContentType) p.Form = await c.Request.ReadFormAsync();
            else p.Crudo = await new StreamReader(c.Request.Body).ReadToEndAsync();
            IResult resultado;
            try
            {
                // The reply is written out under the lock too, since it may read the state lazily.
                lock (estado)
                {
                    estado.pedidos.Add(c.Request.Path + c.Request.QueryString);
                    var respuesta = ruta(p);
                    resultado = respuesta as IResult ?? Texto(JsonSerializer.Serialize(respuesta, Opciones));
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is InvalidOperationException || ex is NullReferenceException)
            {
                resultado = Error(400, ex.Message);
            }
            await resultado.ExecuteAsync(c);
        }

        public static void Get(WebApplication app, Estado e, string ruta, Func<Peticion, object> f) => app.MapGet(ruta, (HttpContext c) => Atender(c, e, f));

        public static void Post(WebApplication app, Estado e, string ruta, Func<Peticion, object> f) => app.MapPost(ruta, (HttpContext c) => Atender(c, e, f));
    }

    internal static class Nodos
    {
        /// <summary>A member of a JSON body as text (strings unquoted, numbers as written), or null.</summary>
        public static string S(this JsonNode n, string clave) => n is JsonObject o && o[clave] is JsonNode v ? v.ToString() : null;
    }
}
