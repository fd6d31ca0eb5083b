/*
 * Stand-in for the game's server (ApplicationModel.HOST), which can't be had here. It serves a
 * catalogue folder over HTTP on 127.0.0.1: the colouring endpoints /coloring/allCateResource,
 * /coloring/cateList, /coloring/cateDetail?cid=N and /coloring/colorThemeList, built from
 * <folder>/catalogue.json (read anew on every request), and any other path as a file from the
 * folder (the pictures and thumbnails). Every JSON string that starts with "/" is answered with the
 * server's own address in front, so the catalogue can hold relative urls.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class CatalogueServer : IDisposable
{
    private readonly string folder;
    private readonly HttpListener listener = new HttpListener();

    public string Address { get; }

    public CatalogueServer(string folder, int port)
    {
        this.folder = Path.GetFullPath(folder);
        Address = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(Address + "/");
    }

    public void Start()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        if (listener.IsListening) listener.Stop();
    }

    public void Dispose() => Stop();

    public static void Main(string[] args)
    {
        var server = new CatalogueServer(args[1], int.Parse(args[0]));
        server.Start();
        Console.WriteLine("serving " + args[1] + " on " + server.Address);
        Thread.Sleep(Timeout.Infinite);
    }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; } // the listener was stopped
            ThreadPool.QueueUserWorkItem(_ => Handle(context));
        }
    }

    private void Handle(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        try
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            JObject json = path.StartsWith("/coloring/") ? Json(path, context.Request.QueryString["cid"]) : null;
            if (json != null) Answer(response, json);
            else SendFile(response, path);
        }
        catch (Exception) { response.StatusCode = 500; }
        finally { response.Close(); }
    }

    private JObject Json(string path, string cid)
    {
        JObject catalogue = JObject.Parse(File.ReadAllText(Path.Combine(folder, "catalogue.json")));
        JArray categories = (JArray)catalogue["categories"];
        switch (path)
        {
            case "/coloring/allCateResource": return Envelope(0, "ok", categories);
            case "/coloring/colorThemeList": return Envelope(0, "ok", catalogue["colorThemes"]);
            case "/coloring/cateList":
                return Envelope(0, "ok", new JArray(categories.Select(c => new JObject { ["name"] = c["name"], ["cid"] = c["cid"] })));
            case "/coloring/cateDetail":
                JToken category = int.TryParse(cid, out int id) ? categories.FirstOrDefault(c => (int)c["cid"] == id) : null;
                return category != null ? Envelope(0, "ok", category) : Envelope(1, "no such category", null);
            default: return null;
        }
    }

    private JObject Envelope(int status, string msg, JToken data)
    {
        var envelope = new JObject { ["status"] = status, ["msg"] = msg, ["data"] = data ?? JValue.CreateNull() };
        foreach (JValue value in envelope.DescendantsAndSelf().OfType<JValue>().ToList())
            if (value.Type == JTokenType.String && ((string)value).StartsWith("/")) value.Value = Address + (string)value;
        return envelope;
    }

    private static void Answer(HttpListenerResponse response, JObject json)
    {
        Send(response, "application/json; charset=utf-8", new UTF8Encoding(false).GetBytes(json.ToString(Formatting.None)));
    }

    private void SendFile(HttpListenerResponse response, string path)
    {
        string file = Path.GetFullPath(Path.Combine(folder, path.TrimStart('/')));
        if (!file.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(file)) { response.StatusCode = 404; return; }
        Send(response, file.EndsWith(".png") ? "image/png" : "application/octet-stream", File.ReadAllBytes(file));
    }

    private static void Send(HttpListenerResponse response, string contentType, byte[] body)
    {
        response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }
}
