// Stand-in for the partner's HTTP API, which cannot be reached from here. It keeps the files it is
// sent in the folder given as --store, one numbered folder per FileID, and serves them back.
//   dotnet run --project stubs/RenvetecApi -- --urls http://127.0.0.1:5080 --store run/api
var app = WebApplication.CreateBuilder(args).Build();
var store = Directory.CreateDirectory(app.Configuration["store"] ?? "store").FullName;
long lastId = Directory.GetDirectories(store).Select(d => long.TryParse(Path.GetFileName(d), out var n) ? n : 0).DefaultIfEmpty().Max();

// Takes the multipart form (DataSource, File), stores File under a new FileID and answers that FileID.
app.MapPost("/File/Upload", async (HttpRequest request) =>
{
    var file = (await request.ReadFormAsync()).Files["File"];
    if (file == null) { return Results.BadRequest("File missing"); }
    var id = Interlocked.Increment(ref lastId);
    var dir = Directory.CreateDirectory(Path.Combine(store, id.ToString()));
    using (var stream = File.Create(Path.Combine(dir.FullName, Path.GetFileName(file.FileName))))
    {
        await file.CopyToAsync(stream);
    }
    return Results.Text(id.ToString());
});

// Answers the stored file's bytes, its name in Content-Disposition.
app.MapGet("/File/Download", (long FileID) =>
{
    var dir = Path.Combine(store, FileID.ToString());
    var path = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault() : null;
    return path == null ? Results.NotFound() : Results.File(path, "application/octet-stream", Path.GetFileName(path));
});

app.Run();
