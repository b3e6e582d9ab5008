using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

/// Runs the start program as a person would: a home folder of its own (prefs, Music), commands on its
/// standard input, and its printed screens and log read back.
public sealed class GameProcess
{
    public readonly string Home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public string Output = string.Empty;

    public GameProcess(params string[] prefs)
    {
        Directory.CreateDirectory(Path.Combine(Home, "Music"));
        Directory.CreateDirectory(PrefsFolder);
        if (prefs.Length > 0)
            File.WriteAllLines(PrefsFile, prefs);
    }

    string PrefsFolder { get { return Path.Combine(Home, ".config", "unity3d"); } }
    public string PrefsFile { get { return Path.Combine(PrefsFolder, "prefs.txt"); } }
    public string Music { get { return Path.Combine(Home, "Music"); } }

    public string Pref(string key)
    {
        string line = File.ReadAllLines(PrefsFile).FirstOrDefault(l => l.StartsWith(key + "="));
        return line == null ? null : line.Substring(key.Length + 1);
    }

    /// Starts the game with the commands and waits until it quits; fails if it has not quit in time.
    public string Run(string commands, int timeoutSeconds = 90, string argument = null)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "Start.exe") + "\"" + (argument == null ? "" : " \"" + argument + "\""))
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = Home
        };
        info.EnvironmentVariables["HOME"] = Home;
        StringBuilder output = new StringBuilder();
        using (Process p = Process.Start(info))
        {
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            p.StandardInput.Write(commands.Replace("\r", ""));
            p.StandardInput.Close();
            bool quit = p.WaitForExit(timeoutSeconds * 1000);
            if (!quit) p.Kill();
            p.WaitForExit();
            lock (output) Output = output.ToString();
            File.WriteAllText(Path.Combine(Home, "output.txt"), Output);
            if (!quit) throw new TimeoutException("the game did not quit:\n" + Tail());
        }
        return Output;
    }

    public string Tail() { return string.Join("\n", Lines.Skip(Math.Max(0, Lines.Length - 60))); }
    public string[] Lines { get { return Output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray(); } }

    /// The screens the game printed, each the list of its control lines.
    public List<List<string>> Screens
    {
        get
        {
            List<List<string>> screens = new List<List<string>>();
            foreach (string line in Lines.Where(l => l.StartsWith("gui| ")))
            {
                if (line == "gui| ----") screens.Add(new List<string>());
                else if (screens.Count > 0) screens[screens.Count - 1].Add(line.Substring(5));
            }
            return screens;
        }
    }

    public bool Shown(string control) { return Screens.Any(s => s.Contains(control)); }

    /// The last screen that showed the control.
    public List<string> ScreenWith(string control) { return Screens.LastOrDefault(s => s.Contains(control)); }

    /// Writes a WAV song: noise with loud clicks at the given seconds (each of its gain, 1 unless given), the right
    /// channel louder (rightGain above 1) or the left.
    public static void WriteSong(string path, double seconds, double[] clicks, double rightGain = 1.0, int rate = 44100, double[] gains = null)
    {
        int frames = (int)(seconds * rate);
        Random random = new Random(1);
        using (BinaryWriter w = new BinaryWriter(File.Create(path)))
        {
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + frames * 4);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(rate); w.Write(rate * 4); w.Write((short)4); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(frames * 4);
            for (int i = 0; i < frames; i++)
            {
                double v = (random.NextDouble() - 0.5) * 0.02;
                for (int c = 0; c < clicks.Length; c++)
                {
                    int k = i - (int)(clicks[c] * rate);
                    if (k >= 0 && k < 300) v += 0.8 * (gains == null ? 1 : gains[c]) * (1 - k / 300.0) * ((k / 7) % 2 == 0 ? 1 : -1);
                }
                w.Write((short)(v * 32767 * (rightGain >= 1 ? 1 / rightGain : 1)));
                w.Write((short)(v * 32767 * (rightGain >= 1 ? 1 : rightGain)));
            }
        }
    }
}
