// Stand-in for the course backoffice and frontend servers that SalesAcademyService talks to:
// login, user information and game profile, device tokens, profile picture, course information,
// configuration and navigation, session-try uploads, theme configuration and course assets, the
// frontend web pages and documents. State starts from seed.json (never written) and is kept in
// memory and in a working copy (state.json and uploaded files in the data folder).
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.FileProviders;

namespace SalesAcademy.Backend
{
    public static class Program
    {
        public static void Main(string[] args) => BackendServer.Build(args, "http://127.0.0.1:5080").Run();
    }

    public class BackendServer
    {
        /// <summary>The live state: users, tokens, avatars, courses, pages, uploads.</summary>
        public JsonObject Data { get; }
        public string WorkDir { get; }
        readonly string _baseDir = AppContext.BaseDirectory;

        BackendServer(string workDir)
        {
            WorkDir = workDir;
            Directory.CreateDirectory(Path.Combine(workDir, "files"));
            var state = Path.Combine(workDir, "state.json");
            Data = JsonNode.Parse(File.ReadAllText(File.Exists(state) ? state : Path.Combine(_baseDir, "seed.json"))).AsObject();
        }

        /// <summary>Starts the server on url (e.g. a free loopback port); dataDir holds the working copy (a new temp folder when null).</summary>
        public static async Task<WebApplication> Start(string url, string dataDir = null)
        {
            var app = Build(Array.Empty<string>(), url, dataDir);
            await app.StartAsync();
            return app;
        }

        /// <summary>Builds the server; --urls and --data in args override url and dataDir.</summary>
        public static WebApplication Build(string[] args, string url, string dataDir = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls(url);
            var s = new BackendServer(builder.Configuration["data"] ?? dataDir ?? Path.Combine(Path.GetTempPath(), "salesacademy-backend-" + Guid.NewGuid().ToString("N")));
            builder.Services.AddSingleton(s);
            var app = builder.Build();

            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new CompositeFileProvider(new PhysicalFileProvider(Path.Combine(s.WorkDir, "files")), new PhysicalFileProvider(Path.Combine(s._baseDir, "files"))),
                ServeUnknownFileTypes = true
            });

            app.MapPost("/auth/login", async (HttpContext c) =>
            {
                var body = await ReadBody(c);
                lock (s.Data)
                {
                    var user = s.Users.FirstOrDefault(u => string.Equals((string)u["Username"], (string)body?["username"], StringComparison.OrdinalIgnoreCase));
                    if (user == null || (string)user["Password"] != (string)body["password"])
                        return Results.Json(Errors("Nome utente o password non validi"), statusCode: 401);
                    var token = Guid.NewGuid().ToString("N");
                    s.Data["tokens"][token] = (string)user["UserID"];
                    s.Save();
                    return Results.Json(new JsonObject
                    {
                        ["access_token"] = token,
                        ["username"] = (string)user["Username"],
                        ["coursekey"] = (string)user["CourseKey"],
                        ["courseid"] = (string)s.Course((string)user["CourseKey"])?["CourseID"]
                    });
                }
            });

            app.MapPost("/api/frontendusers/information", (HttpContext c) => s.WithUser(c, null, (u, _) =>
            {
                var info = u.DeepClone().AsObject();
                info.Remove("Password");
                info.Remove("DeviceTokens");
                return s.Json(c, info);
            }));

            app.MapPost("/api/frontendusers/upsertDeviceToken", async Task<IResult> (HttpContext c) => s.WithUser(c, await ReadBody(c), (u, b) =>
            {
                var tokens = u["DeviceTokens"].AsArray();
                if (!tokens.Any(t => (string)t == (string)b["FCM"]))
                    tokens.Add((string)b["FCM"]);
                return s.Saved(c, Errors());
            }));

            app.MapPost("/api/frontendusers/deleteDeviceToken", async Task<IResult> (HttpContext c) => s.WithUser(c, await ReadBody(c), (u, b) =>
            {
                var tokens = u["DeviceTokens"].AsArray();
                foreach (var t in tokens.Where(t => (string)t == (string)b["FCM"]).ToList())
                    tokens.Remove(t);
                return s.Saved(c, Errors());
            }));

            app.MapPost("/api/frontendusers/picture", async Task<IResult> (HttpContext c) => s.WithUser(c, await ReadBody(c), (u, b) =>
            {
                byte[] picture;
                try { picture = Convert.FromBase64String((string)b["pictureBase64"] ?? ""); }
                catch (FormatException) { return Results.Json(Errors("Immagine non valida"), statusCode: 400); }
                var path = $"shared/{u["CourseKey"]}/pictures/{u["UserID"]}-{DateTime.UtcNow.Ticks}{Path.GetFileName((string)b["pictureExtension"] ?? ".png")}";
                s.WriteFile(path, picture);
                u["Photo"] = "~/" + path;
                return s.Saved(c, Errors());
            }));

            app.MapPost("/api/frontendusers/avatars", (HttpContext c) => s.WithUser(c, null, (u, _) => s.Json(c, s.Data["avatars"])));

            app.MapPost("/api/frontendusers/nickname", async Task<IResult> (HttpContext c) => s.WithUser(c, await ReadBody(c), (u, b) =>
            {
                var nickname = ((string)b["nickname"])?.Trim();
                if (string.IsNullOrEmpty(nickname))
                    return s.Json(c, Errors("Il nickname è obbligatorio"));
                u["Nickname"] = nickname;
                return s.Saved(c, Errors());
            }));

            app.MapPost("/api/frontendusers/avatar", async Task<IResult> (HttpContext c) => s.WithUser(c, await ReadBody(c), (u, b) =>
            {
                var avatarId = (string)b["avatarId"];
                if (!s.Data["avatars"].AsArray().Any(a => (string)a["AvatarId"] == avatarId))
                    return s.Json(c, Errors("Avatar non disponibile"));
                u["Avatar"] = avatarId;
                return s.Saved(c, Errors());
            }));

            foreach (var part in new[] { "information", "configuration", "navigation" })
                app.MapPost("/api/courses/" + part + "/{courseKey}", (HttpContext c, string courseKey) => s.WithUser(c, null, (u, _) =>
                    s.CourseOf(u, courseKey, out var error) is JsonObject course ? s.Json(c, course[part]) : error));

            app.MapPost("/api/sessiontries/uploadfile/{courseKey}", async (HttpContext c, string courseKey) =>
            {
                var file = c.Request.HasFormContentType ? (await c.Request.ReadFormAsync()).Files["uploadAttachment"] : null;
                var content = new MemoryStream();
                if (file != null)
                    await file.CopyToAsync(content);
                return s.WithUser(c, null, (u, _) =>
                {
                    if (s.CourseOf(u, courseKey, out var error) == null)
                        return error;
                    if (file == null || content.Length == 0)
                        return s.Json(c, new JsonObject { ["Src"] = null, ["ReadOnly"] = false, ["Errore"] = true, ["MessaggioErrore"] = "Nessun file ricevuto" });
                    var path = $"shared/{courseKey}/uploads/{Guid.NewGuid():N}{Path.GetExtension(file.FileName)}";
                    s.WriteFile(path, content.ToArray());
                    (s.Data["uploads"] ??= new JsonArray()).AsArray().Add(new JsonObject { ["UserID"] = (string)u["UserID"], ["CourseKey"] = courseKey, ["Src"] = "~/" + path });
                    return s.Saved(c, new JsonObject { ["Src"] = "~/" + path, ["ReadOnly"] = false, ["Errore"] = false, ["MessaggioErrore"] = null });
                });
            });

            // Frontend: web pages opened by the web view (token and course key in the query).
            IResult FrontendPage(HttpContext c, string name)
            {
                lock (s.Data)
                {
                    if (s.Data["pages"][name] is not JsonObject page)
                        return Page("Pagina non trovata", "<p>La pagina richiesta non esiste.</p>", 404);
                    var user = s.UserByToken(c.Request.Query["token"]);
                    if ((bool)page["auth"] && user == null)
                        return Page("Accesso negato", "<p>Sessione scaduta: accedi di nuovo.</p>", 401);
                    var who = user == null ? "" : $"<p class=\"user\">{Enc(user["Name"] + " " + user["Surname"])}</p>";
                    return Page((string)page["title"], who + ((string)page["body"]).Replace("{token}", WebUtility.UrlEncode(c.Request.Query["token"].ToString())));
                }
            }
            app.MapGet("/pages/{name}", FrontendPage);
            app.MapGet("/register", (HttpContext c) => FrontendPage(c, "register"));
            app.MapGet("/reset-password", (HttpContext c) => FrontendPage(c, "reset-password"));

            app.MapGet("/challenge/gioca/{sessionTryId}", (HttpContext c, string sessionTryId) =>
            {
                lock (s.Data)
                {
                    var user = s.UserByToken(c.Request.Query["token"]);
                    if (user == null)
                        return Page("Accesso negato", "<p>Sessione scaduta: accedi di nuovo.</p>", 401);
                    var sessionTry = s.CourseOf(user, (string)user["CourseKey"], out _)?["information"]["Sessions"].AsArray()
                        .SelectMany(x => x["SessionTries"].AsArray()).FirstOrDefault(t => (string)t["SessionTryID"] == sessionTryId);
                    if (sessionTry == null)
                        return Page("Gara non trovata", "<p>La gara richiesta non esiste.</p>", 404);
                    var body = $"<p>{Enc((string)sessionTry["Description"])}</p>" + ((string)sessionTry["State"] switch
                    {
                        "ACTIVE" => "<button onclick=\"answer('audio')\">Rispondi con un audio</button> <button onclick=\"answer('video')\">Rispondi con un video</button><p id=\"answer\"></p>"
                            + "<script>function answer(a){jsBridge.call(JSON.stringify({action:a,data:null,callback:'answerUploaded'}));}"
                            + "function answerUploaded(f){document.getElementById('answer').textContent=f.Src;}</script>",
                        "LOCKED" => "<p>Questa gara non è ancora disponibile.</p>",
                        "EVALUATION" => "<p>Le tue risposte sono in valutazione.</p>",
                        _ => "<p>Hai già giocato questa gara.</p>"
                    });
                    return Page((string)sessionTry["Title"], body);
                }
            });

            // Documents: "/documents/NAME", "/documents/NAME.pdf" and "/documents/NAME/pdf" (the link
            // that makes the app open its PDF viewer) give the PDF to a valid token.
            IResult Document(HttpContext c, string name)
            {
                var file = Path.Combine(s._baseDir, "documents", Path.GetFileNameWithoutExtension(name) + ".pdf");
                if (!File.Exists(file))
                    return Page("Documento non trovato", "<p>Il documento richiesto non esiste.</p>", 404);
                lock (s.Data)
                    if (s.UserByToken(c.Request.Query["token"]) == null)
                        return Page("Accesso negato", "<p>Sessione scaduta: accedi di nuovo.</p>", 401);
                return Results.File(file, "application/pdf");
            }
            app.MapGet("/documents/{name}", Document);
            app.MapGet("/documents/{name}/pdf", Document);

            return app;
        }

        IEnumerable<JsonObject> Users => Data["users"].AsArray().Select(u => u.AsObject());

        JsonObject UserByToken(string token) =>
            token != null && Data["tokens"][token] is JsonNode id ? Users.FirstOrDefault(u => (string)u["UserID"] == (string)id) : null;

        JsonObject Course(string courseKey) =>
            Data["courses"].AsArray().Select(x => x.AsObject()).FirstOrDefault(x => (string)x["CourseKey"] == courseKey);

        JsonObject CourseOf(JsonObject user, string courseKey, out IResult error)
        {
            var course = Course(courseKey);
            error = course == null ? Results.Json(Errors("Corso non trovato"), statusCode: 404)
                : (string)user["CourseKey"] != courseKey ? Results.Json(Errors("Corso non accessibile"), statusCode: 403) : null;
            return error == null ? course : null;
        }

        /// <summary>Runs handler with the user of the request's bearer token, or answers 401.</summary>
        IResult WithUser(HttpContext c, JsonObject body, Func<JsonObject, JsonObject, IResult> handler)
        {
            var auth = c.Request.Headers.Authorization.ToString();
            lock (Data)
            {
                var user = auth.StartsWith("Bearer ") ? UserByToken(auth.Substring(7)) : null;
                return user == null ? Results.Json(Errors("Token non valido o scaduto"), statusCode: 401) : handler(user, body ?? new JsonObject());
            }
        }

        /// <summary>Answers with node, "~/" at the start of a string becoming this server's address.</summary>
        IResult Json(HttpContext c, JsonNode node) =>
            Results.Text(Resolve(node, $"{c.Request.Scheme}://{c.Request.Host}")?.ToJsonString() ?? "null", "application/json");

        IResult Saved(HttpContext c, JsonNode node)
        {
            Save();
            return Json(c, node);
        }

        void Save() => File.WriteAllText(Path.Combine(WorkDir, "state.json"), Data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

        void WriteFile(string path, byte[] content)
        {
            var file = Path.Combine(WorkDir, "files", path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, content);
        }

        static JsonNode Resolve(JsonNode n, string baseUrl) => n switch
        {
            JsonObject o => new JsonObject(o.Select(p => KeyValuePair.Create(p.Key, Resolve(p.Value, baseUrl)))),
            JsonArray a => new JsonArray(a.Select(x => Resolve(x, baseUrl)).ToArray()),
            JsonValue v when v.TryGetValue(out string text) && text.StartsWith("~/") => JsonValue.Create(baseUrl + text.Substring(1)),
            _ => n?.DeepClone()
        };

        static JsonObject Errors(params string[] errors) => new JsonObject { ["Errors"] = new JsonArray(errors.Select(e => (JsonNode)e).ToArray()) };

        static async Task<JsonObject> ReadBody(HttpContext c)
        {
            try { return JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync()) as JsonObject; }
            catch (JsonException) { return null; }
        }

        static string Enc(string text) => WebUtility.HtmlEncode(text);

        static IResult Page(string title, string body, int status = 200) => Results.Content(
            $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{Enc(title)}</title></head><body><h1>{Enc(title)}</h1>{body}</body></html>",
            "text/html; charset=utf-8", statusCode: status);
    }
}
