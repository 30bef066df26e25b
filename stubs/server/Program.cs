// Stand-in for the program's backend (which cannot be had here): only the routes the program calls, kept in memory.
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http.Features;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(options => options.Limits.MaxRequestBodySize = null);
builder.Services.Configure<FormOptions>(options =>
{
    options.MultipartBodyLengthLimit = long.MaxValue;
    options.ValueLengthLimit = int.MaxValue;
});
var app = builder.Build();

string dataFolder = Path.GetFullPath(app.Configuration["data"] ?? Path.Combine(Path.GetTempPath(), "server-data-" + Guid.NewGuid().ToString("N")));
string videosFolder = Path.GetFullPath(app.Configuration["videos"] ?? "videos", app.Environment.ContentRootPath);
Directory.CreateDirectory(dataFolder);
Directory.CreateDirectory(videosFolder);
app.Logger.LogInformation("Data folder: {DataFolder}", dataFolder);
app.Logger.LogInformation("Videos folder: {VideosFolder}", videosFolder);

var users = new List<User>();
var contents = new Dictionary<string, Content>();
var gate = new object();

string BaseUrl(HttpRequest request) => request.Scheme + "://" + request.Host;
IResult Message(string message, int statusCode) => Results.Json(new { message }, statusCode: statusCode);

app.MapPost("/api/v1/auth/register", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string username = form["username"], email = form["email"], password = form["password"];
    if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(form["device[]"]))
        return Message("Username, email, password and device are required", 400);
    lock (gate)
    {
        if (users.Any(u => u.Username == username))
            return Message("Username is already taken", 400);
        if (users.Any(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase)))
            return Message("Email is already registered", 400);
        users.Add(new User(username, email, password, new List<string>()));
    }
    return Message("User " + username + " registered", 200);
});

app.MapPost("/api/v1/auth/login", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string username = form["username"], password = form["password"];
    lock (gate)
    {
        var user = users.FirstOrDefault(u => (u.Username == username || string.Equals(u.Email, username, StringComparison.OrdinalIgnoreCase)) && u.Password == password);
        if (user == null)
            return Message("Wrong username or password", 401);
        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
        user.Tokens.Add(token);
        return Results.Json(new { user = user.Username, name = user.Username, token });
    }
});

User FindUser(HttpRequest request)
{
    string header = request.Headers.Authorization;
    if (header == null || !header.StartsWith("Bearer "))
        return null;
    string token = header.Substring("Bearer ".Length).Trim();
    lock (gate)
        return users.FirstOrDefault(u => u.Tokens.Contains(token));
}

async Task<IResult> SaveContent(HttpRequest request, string id)
{
    var user = FindUser(request);
    if (user == null)
        return Message("Unknown token", 401);
    lock (gate)
    {
        if (id == null)
            id = Guid.NewGuid().ToString("N").Substring(0, 24);
        else if (!contents.ContainsKey(id))
            return Message("Content " + id + " not found", 404);
    }
    if (!request.HasFormContentType)
        return Message("A multipart form is required", 400);
    var form = await request.ReadFormAsync();

    string folder = Path.Combine(dataFolder, id);
    if (Directory.Exists(folder))
        Directory.Delete(folder, true);
    List<string> Store(string field)
    {
        var names = new List<string>();
        foreach (var file in form.Files.GetFiles(field))
        {
            var parts = file.FileName.Split('/', '\\').Where(p => p != "" && p != "." && p != "..");
            string name = Path.Combine(new[] { id, field }.Concat(parts.DefaultIfEmpty(field)).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dataFolder, name)));
            using (var stream = File.Create(Path.Combine(dataFolder, name)))
                file.CopyTo(stream);
            names.Add(name.Replace('\\', '/'));
        }
        return names;
    }

    string now = DateTime.UtcNow.ToString("o");
    var content = new Content
    {
        _id = id,
        username = user.Username,
        title = form["title"],
        description = form["description"],
        category = form.Where(f => f.Key == "category" || f.Key.StartsWith("category[")).SelectMany(f => f.Value).ToArray(),
        passcode = form["passcode"],
        priority = form["priority"],
        access_level = form["access_level"],
        images = Store("images").Select(d => new StoredFile(d)).ToArray(),
        audios = Store("audios").Select(d => new StoredFile(d)).ToArray(),
        vr_data = Store("vr_data").FirstOrDefault(),
        thumbnail = Store("thumbnail").FirstOrDefault(),
        createdAt = now,
        updateAt = now,
    };
    lock (gate)
    {
        if (contents.TryGetValue(id, out var old))
            content.createdAt = old.createdAt;
        contents[id] = content;
    }
    return Results.Json(new { success = true, message = "Content " + content.title + " saved", content });
}

app.MapPost("/api/v1/vrcontents", (HttpRequest request) => SaveContent(request, null));
app.MapPut("/api/v1/vrcontents/{id}", (HttpRequest request, string id) => SaveContent(request, id));

string VideoFile(string id) => Regex.IsMatch(id, @"^[\w-]+$") ? Path.Combine(videosFolder, id + ".mp4") : null;

app.MapGet("/v1/video/", (HttpRequest request) =>
{
    string query = request.QueryString.Value ?? "";
    int start = query.IndexOf("url=");
    string videoUrl = start < 0 ? "" : Uri.UnescapeDataString(query.Substring(start + "url=".Length));
    var match = Regex.Match(videoUrl, @"(?:watch\?v=|youtu\.be/)([\w-]+)");
    if (!match.Success)
        return Message("No video id in " + videoUrl, 404);
    string id = match.Groups[1].Value;
    if (!File.Exists(VideoFile(id)))
        return Message("No video for " + id, 404);
    return Results.Json(new { url = BaseUrl(request) + "/videos/" + id + ".mp4" });
});

app.MapGet("/videos/{id}.mp4", (string id) =>
    VideoFile(id) is string path && File.Exists(path)
        ? Results.File(path, "video/mp4", enableRangeProcessing: true)
        : Message("No video " + id, 404));

app.MapGet("/{**path}", (HttpRequest request, string path) =>
{
    if (path == null || !path.EndsWith(".json"))
        return Message("Not found", 404);
    var server = new { baseUrl = BaseUrl(request) };
    return Results.Json(new { production = server, staging = server, development = server });
});

app.Run();

record User(string Username, string Email, string Password, List<string> Tokens);

record StoredFile(string directory);

class Content
{
    public string _id { get; set; }
    public string username { get; set; }
    public string title { get; set; }
    public string description { get; set; }
    public string[] category { get; set; }
    public string passcode { get; set; }
    public string priority { get; set; }
    public string access_level { get; set; }
    public StoredFile[] images { get; set; }
    public StoredFile[] audios { get; set; }
    public string vr_data { get; set; }
    public string thumbnail { get; set; }
    public string createdAt { get; set; }
    public string updateAt { get; set; }
}
