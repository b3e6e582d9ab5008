/*
 * Runs AudioAnalyzer and AudioPlayer in this process on WAV songs written by
 * GameProcess.WriteSong, with clicks at 1.0, 1.5, 2.5 and 3.0 s. FLAC, OGG and MP3 copies are made
 * by calling sox. Each analysis is started and then polled until it finishes, and the beats it
 * finds are compared with the click buffers. The playback clock is measured by reading GetPosition
 * before and after a sleep. Because the analyzer and the player are shared statics, each test
 * loads its own song before it checks anything.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// Jobs 4 and 6: the native plugin's analysis and playback clock, through AudioAnalyzer and AudioPlayer in this
/// process. One class, since both are singletons (xunit runs classes in parallel).
[Collection("in-process")]
public class PluginTests
{
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "plugin-test-" + Guid.NewGuid().ToString("N"));
    static readonly AudioAnalyzer A = AudioAnalyzer.Instance;
    static readonly AudioPlayer P;
    /// <summary>
    /// Values are truncated: 1.5 s is 66150 frames, and 66150 / 512 = 129.2, which gives 129.
    /// </summary>
    static readonly int[] ClickBuffers = { 86, 129, 215, 258 };   // clicks at 1.0, 1.5, 2.5, 3.0 s: second * 44100 / 512

    static PluginTests()
    {
        Directory.CreateDirectory(Dir);
        // The GameObject is named URMain so that RuleTests can find it with GameObject.Find and
        // use this same player.
        P = new GameObject("URMain").AddComponent<AudioPlayer>();
    }

    /// A 4 s song with clicks on ClickBuffers, the right channel louder (or shorter, for playback).
    static string Song(string name, double seconds = 4)
    {
        string path = Path.Combine(Dir, name);
        // A rightGain of 2 halves the left samples and leaves the right ones full, so the pan
        // should come out positive.
        GameProcess.WriteSong(path, seconds, new[] { 1.0, 1.5, 2.5, 3.0 }, 2);
        return path;
    }

    static int[] Analyze(string path)
    {
        A.Analyze(path, 0.5f);
        Stopwatch w = Stopwatch.StartNew();
        while (A.isRunning && w.Elapsed.TotalSeconds < 30) Thread.Sleep(20);
        Assert.True(A.isReady && !A.isRunning, "analysis did not finish");
        return A.getBeatIndices().Cast<int>().ToArray();
    }

    static void AssertClickBeats(int[] beats, string what, int late = 0)
    {
        // The beat count must match exactly, and each beat may be one buffer early or up to 1 +
        // late buffers late. For example, 87 passes against 86, but 88 passes only when late is 1
        // or more.
        Assert.True(beats.Length == ClickBuffers.Length && beats.Zip(ClickBuffers, (b, c) => b - c >= -1 && b - c <= 1 + late).All(x => x),
            what + ": beats " + string.Join(",", beats));
    }

    static void Sox(params string[] args)
    {
        // Each argument is quoted and the call waits with no timeout; any non-zero exit code fails
        // the test.
        using (Process p = Process.Start(new ProcessStartInfo("sox", string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false }))
        {
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }
    }

    [Fact]
    public void AnalysisFindsClicksBalanceAndBandsInEveryFormat()
    {
        string wav = Song("song.wav");
        AssertClickBeats(Analyze(wav), "wav");
        // With integer division, 4 * 44100 = 176400 frames, and 176400 / 512 = 344, plus one gives
        // 345 buffers. Then 345 / 86 + 1 = 5 segments.
        Assert.Equal(4 * 44100 / 512 + 1, A.lengthInBuffers);
        Assert.Equal(A.lengthInBuffers / 86 + 1, A.numOfSegments);
        Assert.True(A.GetPanAt(0) > 0.3f && A.GetPanAt(2) > 0.3f, "right louder: pan " + A.GetPanAt(0));
        Assert.Equal(6, A.Spectrum.Length);
        Assert.All(A.Spectrum, band => Assert.Equal(A.lengthInBuffers, band.Length));
        // Buffer 86 holds the first click, while buffer 50, about 0.58 s in, holds only the quiet
        // noise.
        Assert.True(A.Spectrum[5][86] > 10 * A.Spectrum[5][50], "the top band is loud on a click");

        // The conversions swap the channels, so their left channel is the louder one.
        foreach (string ext in new[] { "flac", "ogg", "mp3" })
        {
            string song = Path.Combine(Dir, "song." + ext);
            Sox(wav, song, "remix", "2", "1");
            // Since 1100 frames / 512 is about 2.1 buffers, MP3 beats may arrive two buffers later
            // than the usual tolerance allows.
            AssertClickBeats(Analyze(song), ext, ext == "mp3" ? 2 : 0);   // MP3: the encoder's delay of ~1100 frames
            Assert.True(A.GetPanAt(0) < -0.3f && A.GetPanAt(2) < -0.3f, ext + ": left louder: pan " + A.GetPanAt(0));
        }
    }

    [Fact]
    public void AnalysisFileIsWrittenAndReadBackWithTheSameResults()
    {
        string song = Song("anal.wav");
        // The flag is reset in finally so that later tests analyse afresh, even if an assert here
        // fails.
        A.useAnalysisFile = true;
        try
        {
            int[] beats = Analyze(song);
            float[] pan = Enumerable.Range(0, A.numOfSegments).Select(A.GetPanAt).ToArray();
            Assert.True(File.Exists(song + ".anal"));

            // There is no polling here: the results count only if they are ready as soon as
            // Analyze returns, which happens when the .anal file is read.
            A.Analyze(song, 0.5f);
            Assert.True(A.isReady && !A.isRunning, "read back at once from the .anal file, not analysed again");
            Assert.Equal(beats, A.getBeatIndices().Cast<int>().ToArray());
            Assert.Equal(pan, Enumerable.Range(0, A.numOfSegments).Select(A.GetPanAt).ToArray());
            AssertClickBeats(beats, "wav");
        }
        finally { A.useAnalysisFile = false; }
    }

    [Fact]
    public void UndecodableFileReportsAnErrorAndEmptyResults()
    {
        // A good song is analysed first, so the bad file must clear those results to zero rather
        // than leave them in place.
        Analyze(Song("good.wav"));
        string bad = Path.Combine(Dir, "x.wav");
        File.WriteAllText(bad, "not a song");
        Assert.Empty(Analyze(bad));
        Assert.StartsWith("Error", A.GetStatus().name);
        Assert.Equal(0, A.lengthInBuffers);
        Assert.Equal(0, A.numOfSegments);
    }

    /// Playback speed over a sleep: frames gained per elapsed second of 44100 frames.
    static double Rate(int ms = 250)
    {
        // At normal speed, a 250 ms sleep gains about 11025 frames, which gives a rate near 1.0. A
        // paused clock gains nothing and gives exactly 0.
        int p0 = P.GetPosition();
        Stopwatch w = Stopwatch.StartNew();
        Thread.Sleep(ms);
        int p1 = P.GetPosition();
        return (p1 - p0) / (w.Elapsed.TotalSeconds * 44100);
    }

    static void AssertNear(double expected, double rate, string what)
    {
        // The tolerance is 25 % of the expected rate, so speed 2 passes for any rate from 1.5 to
        // 2.5.
        Assert.True(Math.Abs(rate - expected) <= 0.25 * expected, what + ": rate " + rate);
    }

    [Fact]
    public void PlaybackClockFollowsPauseResumeRewindSpeedAndEnd()
    {
        P.Load(Song("play.wav"));
        P.Play();
        Assert.True(P.IsPlaying());
        AssertNear(1, Rate(), "playing");

        P.Pause();
        int paused = P.GetPosition();
        Assert.Equal(0.0, Rate());
        Assert.False(P.IsPlaying());
        Assert.False(P.isFinished());

        P.Resume();
        AssertNear(1, Rate(), "resumed");
        // The rate check after Resume slept about 0.25 s, so the position must be more than 0.15 s
        // (6615 frames) past the paused one.
        Assert.True(P.GetPosition() > paused + 0.15 * 44100, "resume goes on from the paused position");

        P.Pause();
        // Rewinding while paused moves the position to 0 and leaves the clock stopped.
        P.Rewind();
        Assert.Equal(0, P.GetPosition());
        Assert.Equal(0.0, Rate(100));
        P.Resume();
        P.Rewind();
        // The margin of 0.2 s (8820 frames) covers the time between the rewind and this read.
        Assert.True(P.GetPosition() < 0.2 * 44100, "rewound while playing");
        P.SetSpeed(2);
        AssertNear(2, Rate(), "speed 2");
        // The speed is set back to 1 so the short song below plays at normal speed.
        P.SetSpeed(1);

        // A 0.5 s song is 22050 frames long, so after 800 ms it has ended. The position then stays
        // at 22050 rather than going back to 0.
        P.Load(Song("short.wav", 0.5));
        P.Play();
        Assert.False(P.isFinished());
        Thread.Sleep(800);
        Assert.False(P.IsPlaying());
        Assert.True(P.isFinished());
        Assert.Equal(22050, P.GetPosition());
    }
}
