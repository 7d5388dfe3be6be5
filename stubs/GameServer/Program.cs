// Stand-in for the game's web server: the web version, the creator stages, adding a stage and rating one.
// Usage: GameServer PORT [STAGES_FILE] [WEB_VERSION]   (listens on http://127.0.0.1:PORT/)
// A stage is served as one record, records joined by "##":
//   "ID,Mode,Author,Likes,Dislikes\n" followed by the stage text as the game sent it (header line, rows).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

const string stageKey = "YOUR_ADD_STAGE_KEY", likeKey = "YOUR_ADD_LIKE_KEY";
const int success = 1, failed = 2; // SubmitStatus values

if (args.Length < 1 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: GameServer PORT [STAGES_FILE] [WEB_VERSION]");
    return 1;
}
string file = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "stages.json");
string webVersion = args.Length > 2 ? args[2] : "1.0.0";
var stages = File.Exists(file) ? JsonSerializer.Deserialize<List<Stage>>(File.ReadAllText(file)) : new List<Stage>();

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Game server on http://127.0.0.1:{port}/, stages in {file}, web version {webVersion}");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    HttpListenerRequest request = context.Request;
    var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
    string answer = request.Url.AbsolutePath.Split('/').Last() switch
    {
        "exec" => webVersion,
        "getStage.php" => string.Join("##", stages.Select(s => $"{s.ID},{s.Mode},{s.Author},{s.Ratings.Values.Count(v => v == 1)},{s.Ratings.Values.Count(v => v == 0)}\n{s.Text}")),
        "addStage.php" => AddStage(form).ToString(),
        "addRating.php" => AddRating(form).ToString(),
        _ => null,
    };
    Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} -> {(answer == null ? "404" : answer.Length > 40 ? answer.Length + " chars" : answer)}");
    context.Response.StatusCode = answer == null ? 404 : 200;
    byte[] body = Encoding.UTF8.GetBytes(answer ?? "not found");
    context.Response.ContentType = "text/plain; charset=utf-8";
    try
    {
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }
    catch (HttpListenerException e)
    {
        // The client went away before the answer; the server goes on.
        Console.WriteLine("answer not sent: " + e.Message);
    }
}

// Fields ID, StageData (the key appended), Mode, Author; a stage ID is taken once.
int AddStage(System.Collections.Specialized.NameValueCollection argForm)
{
    string id = argForm["ID"], text = argForm["StageData"], author = argForm["Author"];
    if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(author) || text == null || !text.EndsWith(stageKey)
        || !int.TryParse(argForm["Mode"], out int mode) || mode < 0 || mode > 10 || stages.Any(s => s.ID == id))
        return failed;
    text = text.Substring(0, text.Length - stageKey.Length);
    if (text.Contains("##") || !text.Contains('\n')) return failed;
    stages.Add(new Stage { ID = id, Mode = mode, Author = author, Text = text });
    Save();
    return success;
}

// Fields ID, Author, Value (1 like, 0 dislike), each with the key appended; a player's new rating replaces the old.
int AddRating(System.Collections.Specialized.NameValueCollection argForm)
{
    string[] fields = { argForm["ID"], argForm["Author"], argForm["Value"] };
    if (fields.Any(f => f == null || !f.EndsWith(likeKey))) return failed;
    fields = fields.Select(f => f.Substring(0, f.Length - likeKey.Length)).ToArray();
    Stage stage = stages.FirstOrDefault(s => s.ID == fields[0]);
    if (stage == null || fields[1] == string.Empty || (fields[2] != "0" && fields[2] != "1")) return failed;
    stage.Ratings[fields[1]] = int.Parse(fields[2]);
    Save();
    return success;
}

void Save()
{
    File.WriteAllText(file, JsonSerializer.Serialize(stages, new JsonSerializerOptions { WriteIndented = true }));
}

class Stage
{
    public string ID { get; set; }
    public int Mode { get; set; }
    public string Author { get; set; }
    public string Text { get; set; }
    public Dictionary<string, int> Ratings { get; set; } = new Dictionary<string, int>();
}
