using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the program as a user does, and the game's server stand-in, for the tests.
public static class Harness
{
    public static readonly string Catalogue = Path.Combine(AppContext.BaseDirectory, "catalogue");
    public static int HostPort;

    // In-process tests see a fresh persistent folder and a server address fixed before the model loads.
    [ModuleInitializer]
    public static void Init()
    {
        HostPort = FreePort();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", NewFolder());
        Environment.SetEnvironmentVariable("PAINTBOOK_HOST", "http://127.0.0.1:" + HostPort);
    }

    public static string NewFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "paintbook-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static CatalogueServer Serve(string folder = null, int port = 0)
    {
        CatalogueServer server = new CatalogueServer(folder ?? Catalogue, port == 0 ? FreePort() : port);
        server.Start();
        return server;
    }

    // Runs the example on the commands and gives its output and what each "show" showed. "until
    // TEXT" shows the scene every 50 ms until TEXT is shown, and gives that show; an Action runs
    // once the commands before it are done.
    public static (string Output, string[] Shows) Play(string data, string host, params object[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            StandardOutputEncoding = Encoding.UTF8,
            StandardInputEncoding = new UTF8Encoding(false),
        };
        start.Environment["PERSISTENT_DATA_PATH"] = data;
        start.Environment["PAINTBOOK_HOST"] = host ?? "http://127.0.0.1:" + FreePort();
        StringBuilder output = new StringBuilder();
        using Process process = Process.Start(start);
        process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        string Since(int mark) { lock (output) return output.ToString(mark, output.Length - mark); }
        int n = 0;
        string Sync(string command)
        {
            int mark;
            lock (output) mark = output.Length;
            string sync = "wait 0.05 " + ++n;
            process.StandardInput.WriteLine(command);
            process.StandardInput.WriteLine(sync);
            process.StandardInput.Flush();
            while (!Since(mark).Contains("> " + sync) && !process.HasExited) Thread.Sleep(10);
            // Up to the sync line: what the frames of its wait print is not part of the command's output.
            string since = Since(mark);
            int end = since.IndexOf("> " + sync);
            return end < 0 ? since : since.Substring(0, end);
        }
        List<string> shows = new List<string>();
        foreach (object command in commands)
        {
            if (command is Action action)
            {
                Sync("wait 0");
                action();
            }
            else if ((string)command == "show") shows.Add(Sync("show"));
            else if (((string)command).StartsWith("until "))
            {
                string shown = Sync("show");
                for (int tries = 0; tries < 200 && !shown.Contains(((string)command).Substring(6)); tries++) shown = Sync("show");
                shows.Add(shown);
            }
            else process.StandardInput.WriteLine(command);
        }
        process.StandardInput.Close();
        Assert.True(process.WaitForExit(60000));
        process.WaitForExit(); // without a timeout, it also waits for the last output lines
        return (output.ToString(), shows.ToArray());
    }

    // The shown line of the object at PATH.
    public static string Shown(string output, string path)
    {
        string[] lines = output.Split('\n');
        for (int i = lines.Length - 1; i >= 0; i--)
            if (lines[i] == path || lines[i].StartsWith(path + " ")) return lines[i].TrimEnd();
        return null;
    }

    public static Texture2D Picture(string file)
    {
        Texture2D texture = new Texture2D(1, 1);
        Assert.True(texture.LoadImage(File.ReadAllBytes(file)));
        return texture;
    }

    // Runs a coroutine of the game's code on the engine stand-in's frames to its end.
    public static void Run(IEnumerator routine)
    {
        bool done = false;
        IEnumerator Wrap()
        {
            yield return routine;
            done = true;
        }
        new GameObject().AddComponent<Runner>().StartCoroutine(Wrap());
        for (Stopwatch clock = Stopwatch.StartNew(); !done && clock.Elapsed.TotalSeconds < 10;)
        {
            Host.Frame();
            Thread.Sleep(5);
        }
        Assert.True(done);
    }

    class Runner : MonoBehaviour { }
}
