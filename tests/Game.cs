using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

// The engine stand-in is shared state: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as its Main does and drives it with the host's commands; returns what it
/// printed.
/// </summary>
static class Game
{
    public static string Start(string lang = "en_US.UTF-8", int proxyPort = 0)
    {
        Environment.SetEnvironmentVariable("LANG", lang);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + (proxyPort == 0 ? FreePort() : proxyPort));
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        return Restart();
    }

    // Starts again, keeping the saved data.
    public static string Restart()
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        Program.Start();
        Console.SetOut(console);
        return output.ToString();
    }

    public static string Run(params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (var command in commands)
            {
                Program.Run(command);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // The play scene, scanning.
    public static string Play(string lang = "en_US.UTF-8", int proxyPort = 0)
    {
        return Start(lang, proxyPort) + Run("wait 7.2");
    }

    // The play scene with dinosaur NAME scanned and shown.
    public static string Scanned(string name = "Raptor")
    {
        return Play() + Run("detect " + name, "wait 1");
    }

    public static GameObject Find(string name)
    {
        return Engine.Find<Transform>(true).First(t => t.name == name).gameObject;
    }

    public static T Find<T>(string name)
    {
        return Find(name).GetComponent<T>();
    }

    // The game time of the first printed line that holds the text.
    public static float TimeOf(string output, string text)
    {
        var line = output.Split('\n').First(l => l.Contains(text));
        return float.Parse(Regex.Match(line, @"\[([\d.]+)\]").Groups[1].Value, CultureInfo.InvariantCulture);
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>
/// The server stand-in, started on a local port; its outbox is what it printed.
/// </summary>
sealed class ServerStub : IDisposable
{
    private readonly Process _process;
    private readonly StringWriter _output = new StringWriter();

    public ServerStub(int port, string version)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Server.dll") + " " + port + " " + version)
        {
            RedirectStandardOutput = true
        };
        _process = Process.Start(start);
        var ready = new ManualResetEventSlim();
        _process.OutputDataReceived += (sender, e) =>
        {
            lock (_output)
            {
                _output.WriteLine(e.Data);
            }
            ready.Set();
        };
        _process.BeginOutputReadLine();
        ready.Wait(TimeSpan.FromSeconds(30));
    }

    public string[] Outbox(int expected = 0)
    {
        for (int i = 0; i < 50 && _Outbox().Length < expected; i++)
        {
            Thread.Sleep(100);
        }
        return _Outbox();
    }

    private string[] _Outbox()
    {
        lock (_output)
        {
            return _output.ToString().Split('\n').Where(l => l.StartsWith("outbox: ")).ToArray();
        }
    }

    public void Dispose()
    {
        _process.Kill();
        _process.WaitForExit();
    }
}
