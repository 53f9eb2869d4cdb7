// Drives the game the way the program joins it: each Run is one start of the host (its scenes,
// frame loop and typed commands) on this test's own data folder, ending with quit.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

public sealed class Play : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly int seed;
    /// <summary>The system language the game reads (Application.systemLanguage comes from LANG).</summary>
    public string Lang = "en_US.UTF-8";

    // The game's network time asks pool.ntp.org; .ci/run points the name at this machine.
    static Play() { NtpResponder.Start(); }

    public Play(int seed = 1)
    {
        this.seed = seed;
        Directory.CreateDirectory(Data);
    }

    /// <summary>One session: the commands, then quit; what the host printed.</summary>
    public string Run(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        start.Environment["GAME_DATA"] = Data;
        start.Environment["GAME_SEED"] = seed.ToString();
        start.Environment["LANG"] = Lang;
        using (var host = Process.Start(start))
        {
            host.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            if (!host.WaitForExit(120000)) host.Kill();
            return output;
        }
    }

    /// <summary>The lines of the last `show` in a session's output, by item name.</summary>
    public static Dictionary<string, string> Screen(string output)
    {
        var block = output.Substring(output.LastIndexOf("> show\n") + 7);
        return block.Split('\n').TakeWhile(l => !l.StartsWith(">") && !l.StartsWith("[Application]"))
            .Where(l => l.Contains(": ") && !l.StartsWith(" ") && !l.StartsWith("["))
            .ToDictionary(l => l.Substring(0, l.IndexOf(": ")), l => l.Substring(l.IndexOf(": ") + 2));
    }

    /// <summary>Writes saved progress before a start, as PlayerPrefs keeps it (ints and strings).</summary>
    public void Seed(params (string key, object value)[] prefs)
    {
        var file = Path.Combine(Data, "prefs.txt");
        var lines = File.Exists(file) ? File.ReadAllLines(file).ToList() : new List<string>();
        foreach (var (key, value) in prefs)
        {
            lines.RemoveAll(l => l.StartsWith(key + "\t"));
            lines.Add(key + "\t" + (value is int ? "int" : "string") + "\t" + value);
        }
        File.WriteAllLines(file, lines);
    }

    /// <summary>A saved value as the prefs file holds it, or null.</summary>
    public string Pref(string key)
    {
        var file = Path.Combine(Data, "prefs.txt");
        var line = File.ReadAllLines(file).FirstOrDefault(l => l.StartsWith(key + "\t"));
        return line?.Split('\t')[2];
    }

    public void Dispose() { try { Directory.Delete(Data, true); } catch (IOException) { } }
}
