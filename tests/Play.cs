/*
 * Harness for the tests: Play wraps Player's text commands with helpers for starting the app,
 * reading values, answering dialogs, creating projects and making media with ffmpeg. The static
 * constructor runs once per process: it creates a temporary root folder, points XDG_CONFIG_HOME
 * inside it and registers the scenes. Start rewrites the settings file before each launch, and
 * Choose feeds one line of input to the next command for file dialogs. Server runs the stub HTTP
 * server as a child process for the video tests. Test parallelization is disabled for the
 * assembly, because all tests share Player, environment variables and the settings file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>
    /// The process id in the name keeps separate test runs from sharing files.
    /// </summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "tour-tests-" + Process.GetCurrentProcess().Id);

    static Play()
    {
        Directory.CreateDirectory(Root);
        // Set before any test starts, so config folders resolved from XDG_CONFIG_HOME stay inside
        // Root.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        SceneSetup.Register();
    }

    public static string SettingsPath => StaticUrl.GetSettingDataPath();

    /// <summary>
    /// Deleting the settings file means each start sees only the JSON given here, or no settings at
    /// all. Player.Input is reset to an empty reader, so a dialog with no Choose answer reads end
    /// of input.
    /// </summary>
    public static void Start(string settingsJson = null, string configUrl = "http://127.0.0.1:9/config.json")
    {
        Environment.SetEnvironmentVariable("CONFIG_URL", configUrl);
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
        File.Delete(SettingsPath);
        if (settingsJson != null) File.WriteAllText(SettingsPath, settingsJson);
        Player.Input = TextReader.Null;
        Player.Start();
    }

    public static string Do(string command) => Player.Execute(command);

    public static string Show(string path) => Player.Execute("show " + path);
    /// <summary>
    /// Values are joined by single spaces, so callers compare against one combined string, for
    /// example "hidden shown".
    /// </summary>
    public static string Shows(params string[] paths) => string.Join(" ", Array.ConvertAll(paths, Show));

    /// <summary>
    /// The answer becomes the only line of input for the command, which is how file and folder
    /// pickers are answered.
    /// </summary>
    public static string Choose(string answer, string command)
    {
        Player.Input = new StringReader(answer + "\n");
        return Player.Execute(command);
    }

    public static void StartMain(string configUrl = "http://127.0.0.1:9/config.json")
    {
        // The settings hold a current user with a token.
        Start("{\"currentUserData\":{\"user\":\"tester\",\"token\":\"abc\"}}", configUrl);
    }

    public static string NewProject(string title = "Tour")
    {
        // Each call uses a fresh projects folder, so titles never collide across tests. The
        // returned path is location/title.
        string location = Folder("projects");
        Do("call ProjectHandler.OpenNewProject");
        Do("set ProjectHandler.inputNewProjectTitle " + title);
        Do("set ProjectHandler.inputNewProjectLocation " + location);
        Do("call ProjectHandler.CreateProject");
        return Path.Combine(location, title);
    }

    public static string Image(string name, int width = 64, int height = 32)
    {
        return Ffmpeg(Path.Combine(Folder("media"), name), $"-f lavfi -i color=c=blue:s={width}x{height} -frames:v 1");
    }

    public static string AddScene(string file)
    {
        return Choose(file, "call SceneListHandler.AddScene");
    }

    public static string Folder(string name)
    {
        // Six hex characters from a new GUID keep same-named folders apart within one run.
        string path = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
        Directory.CreateDirectory(path);
        return path;
    }

    public static string Ffmpeg(string output, string args)
    {
        // -nostdin keeps ffmpeg from reading input, -y overwrites the output, and only errors are
        // logged. The call waits for exit before returning the output path.
        var process = Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -y -loglevel error " + args + " \"" + output + "\"") { UseShellExecute = false });
        process.WaitForExit();
        return output;
    }
}

public sealed class Server : IDisposable
{
    readonly Process process;
    public readonly string Url;
    public readonly string Videos = Play.Folder("videos");

    public Server()
    {
        // Binding port 0 lets the system pick a free port. The listener is stopped so the server
        // can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = "http://127.0.0.1:" + port;
        string dll = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/server/bin/Debug/net10.0/Server.dll"));
        var info = new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url} --videos \"{Videos}\" --data \"{Play.Folder("data")}\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        process = Process.Start(info);
        string line;
        // Output is read until the "Now listening on" line, so the constructor returns only after
        // the server reports it is listening.
        while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("Now listening on")) { }
        // The rest of the output is drained in the background so the child's output pipe never
        // fills.
        process.StandardOutput.ReadToEndAsync();
    }

    public string ConfigUrl => Url + "/config.json";

    public void Dispose()
    {
        // Kills the server only if it is still running.
        if (!process.HasExited) process.Kill();
    }
}
