// Stand-in for the content server: serves catalog/catalog.json and catalog/res/ over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ContentServer;
public class CatalogServer
{
    class Video
    {
        public int id, type, cid;
        public string title, intro, vr, v2d;
        public Dictionary<string, string> subs = new Dictionary<string, string>();
        public string Cover => "c" + id + ".png";
        public string File(int list) => list == 3 ? v2d ?? vr : vr ?? v2d;
    }

    HttpListener http;
    string res, format, url;
    JObject cat;
    List<Video> videos;
    HashSet<string> names;

    public static CatalogServer Start(int port, string format = "page")
    {
        if (format != "page" && format != "z" && format != "vr") throw new ArgumentException("format: page, z or vr");
        string dir = Path.Combine(Path.GetDirectoryName(typeof(CatalogServer).Assembly.Location), "catalog");
        var s = new CatalogServer { format = format, res = Path.Combine(dir, "res"), url = $"http://127.0.0.1:{port}/" };
        s.cat = JObject.Parse(System.IO.File.ReadAllText(Path.Combine(dir, "catalog.json")));
        s.videos = s.cat["videos"].ToObject<List<Video>>();
        s.names = s.videos.SelectMany(v => v.subs.Values.Append(v.Cover).Append(v.vr).Append(v.v2d)).ToHashSet();
        s.http = new HttpListener();
        s.http.Prefixes.Add(s.url);
        s.http.Start();
        Task.Run(s.Loop);
        return s;
    }

    public void Stop() => http.Close();

    async Task Loop()
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = await http.GetContextAsync(); } catch (Exception) { return; }
            _ = Task.Run(() => Handle(c));
        }
    }

    void Handle(HttpListenerContext c)
    {
        var q = c.Request.QueryString;
        string m = c.Request.HttpMethod, p = Uri.UnescapeDataString(c.Request.Url.AbsolutePath).TrimStart('/'), f = p.Length > 4 ? p[4..] : "";
        int status = 200;
        object json = null;
        byte[] body = null;
        Match d = Regex.Match(p, @"^store-api/panoramic/(video|publish)/detail/(\d+)$");
        try
        {
            if (m == "POST" && p == "store-api/sys/cloud/default")
                json = new { code = 0, message = "ok", data = new { id = 1, cloudName = "stand-in", cloudUrl = url + "res/", isDefault = 1 } };
            else if (m == "POST" && p == "")
                json = List(videos, 0, videos.Count);
            else if (m == "GET" && p == "store-api/panoramic/publish/page")
                json = Page(1, null, q);
            else if (m == "GET" && p == "store-api/panoramic/video/page")
                json = string.IsNullOrEmpty(q["category"]) ? Page(3, null, q)
                    : int.TryParse(q["category"], out int cid) ? Page(2, cid, q) : Error("category is not a number");
            else if (m == "GET" && p == "store-api/sys/classify/video")
                json = new { code = 0, message = "ok", data = Classes(null) };
            else if (m == "GET" && d.Success)
            {
                Video v = videos.Find(x => x.id + "" == d.Groups[2].Value);
                status = v == null ? 404 : 200;
                json = new { code = v == null ? 404 : 0, message = v == null ? "unknown id" : "ok", data = v == null ? null : Detail(v) };
            }
            else if (m == "GET" && p.StartsWith("res/") && names.Contains(f) && System.IO.File.Exists(Path.Combine(res, f)))
                body = System.IO.File.ReadAllBytes(Path.Combine(res, f));
            else { status = 404; json = new { code = 404, message = "not found" }; }
            if (json != null)
            {
                body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(json));
                c.Response.ContentType = "application/json; charset=utf-8";
            }
        }
        catch (Exception e) { status = 500; body = Encoding.UTF8.GetBytes(e.Message); }
        Console.WriteLine($"{m} /{p} {status}");
        try { c.Response.StatusCode = status; c.Response.Close(body, false); } catch (Exception) { }
    }

    // One error shape for every format: the app reads "code" or "errCode" depending on the list's shape.
    object Error(string msg) => new { code = 1, message = msg, errCode = 1, errMsg = msg, data = (object)null };

    object Page(int type, int? cid, System.Collections.Specialized.NameValueCollection q)
    {
        int num = 1, size = 100;
        if (q["pageNum"] != null && (!int.TryParse(q["pageNum"], out num) || num < 1)) return Error("pageNum is not a number >= 1");
        if (q["pageSize"] != null && (!int.TryParse(q["pageSize"], out size) || size < 1)) return Error("pageSize is not a number >= 1");
        var all = videos.Where(v => v.type == type && (cid == null || v.cid == cid)).ToList();
        return List(all.Skip((int)Math.Min((num - 1L) * size, all.Count)).Take(size).ToList(), type, all.Count);
    }

    // list: 1, 2 or 3 = the list type (3 plays the 2D file), 0 = each video's own type
    object List(List<Video> vs, int list, int total)
    {
        string R(string f) => f == null ? null : url + "res/" + f;
        int T(Video v) => list > 0 ? list : v.type;
        if (format == "page")
            return new { code = 0, message = "ok", data = new { list = vs.Select(v => new {
                v.id, v.title, v.intro, coverImg = v.Cover, videoPath = v.File(T(v)), duration = Dur(v.File(T(v))) }), total } };
        var pub = cat["pub"];
        return new { errCode = 0, errMsg = "ok", data = format == "z"
            ? vs.Select(v => (object)new {
                videoId = v.id, v.title, description = v.intro, image = R(v.Cover), previewUrl = R(v.Cover),
                pubName = pub[0], pubDesc = pub[1], pubTime = (long)pub[2] + v.id * 3600000L, duration = Dur(v.File(T(v))),
                videoDetailList = (v.subs.Count > 0 ? v.subs.Keys.ToList() : new List<string> { "cn" }).Select(l => new {
                    videoUrl = R(v.File(T(v))), subTitleUrl = R(v.subs.GetValueOrDefault(l)) ?? "",
                    lang = l, langName = l == "en" ? "English" : "中文", ratio = T(v) == 3 ? "16:9" : "2:1", format = "mp4" }) })
            : vs.Select(v => new {
                image = R(v.Cover), smallImage = R(v.Cover), groupId = v.id + "", v.title, subtitleFile = R(v.subs.Values.FirstOrDefault()),
                VR = new { videoUrl = R(v.File(T(v))), videoUid = v.id + "", type = 1 } }) };
    }

    int? Dur(string f) => cat["mp4"].Value<int?>(f ?? "");

    List<object> Classes(int? cid) => cat["classes"].Where(c => cid == null || (int)c[0] == cid)
        .Select(c => (object)new { cid = (int)c[0], nameCn = c[1], nameEn = c[2] }).ToList();

    object Detail(Video v)
    {
        int d = Dur(v.File(v.type)) ?? 0;
        object F(int type, string path, int lang, int resolution, int videoType, string dim) => new {
            type, bitrate = type == 2 ? 0 : 8000, filePath = path, duration = Dur(path) ?? d, language = lang, resolution, videoType, dimension = dim };
        var files = new List<object> { F(1, v.File(1), 0, 2160, 1, "360"), F(10, v.File(3), 0, 1080, 2, "2D") };
        string sub = v.subs.GetValueOrDefault("cn") ?? v.subs.GetValueOrDefault("en");
        if (sub != null) files.Add(F(2, sub, v.subs.ContainsKey("cn") ? 0 : 1, 0, 0, ""));
        return new {
            v.id, v.title, v.intro, cintro = v.intro, coverImg = v.Cover, duration = d, videoPath = v.File(v.type), files,
            classifys = Classes(v.cid), tags = new[] { v.type == 1 ? "publish" : v.type == 2 ? "panoramic" : "2D" }, captions = v.subs.Count };
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        int port = 18080;
        string format = "page";
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else if (args[i] == "--format") format = args[++i];
        var server = CatalogServer.Start(port, format);
        Console.WriteLine($"Stand-in content server listening on http://127.0.0.1:{port}/ (format {format})");
        // stdin is /dev/null (started with &): run until killed; else until stdin closes
        if (new FileInfo("/proc/self/fd/0").LinkTarget == "/dev/null") Thread.Sleep(-1);
        while (Console.In.ReadLine() != null) { }
        server.Stop();
    }
}
