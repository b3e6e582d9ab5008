/*
 * Drives the start program end to end, once per game mode, and checks what each run leaves behind:
 * screens, log lines, output and saved prefs. Each test writes a click song into the process's
 * music folder after Game and before Run, because the script picks song.wav from the song menu.
 * Game then points the prefs at that folder. Run plays the scripted clicks, keys, waits and axis
 * moves. Result reads one label's text back from the result screens.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// Jobs 4 to 8 and 10: analysis, track generation and intro, a run in each game mode, pause, results and skate
/// control, driven through the start program with songs of known clicks (blocks in the middle lane, where the
/// car rides when it is not steered; steering to the edge lets the later blocks pass).
public class RunTests
{
    /// <summary>
    /// Click times in seconds. In the Catch All run the first three clicks are caught before the
    /// script steers to the edge and the last two pass, giving the expected 3 / 5.
    /// </summary>
    static readonly double[] Clicks = { 1.0, 1.5, 2.0, 5.0, 5.5 };

    /// <summary>
    /// The one-lane and mode prefs come first, and any extra prefs such as difficulty_index are
    /// appended after them.
    /// </summary>
    static GameProcess Game(string mode, params string[] prefs)
    {
        GameProcess game = new GameProcess(new[] { "num_lanes=1", "game_mode=" + mode }.Concat(prefs).ToArray());
        // The "path=" line is appended after construction so the song menu lists the folder the
        // test writes into.
        File.AppendAllText(game.PrefsFile, "path=" + game.Music + "\n");
        return game;
    }

    /// <summary>
    /// Takes, from every screen with the result box, the first control starting with "Label: " plus
    /// the label. It drops repeated captures, picks the nth distinct text, and cuts off the
    /// 7-character "Label: " and the label. For example, "Label: Percent: 60.00" with "Percent: "
    /// gives "60.00". The nth value counts distinct texts, not screens.
    /// </summary>
    static string Result(GameProcess game, string label, int nth = 0)
    {
        return game.Screens.Where(s => s.Contains("Box: Your Result")).Select(s => s.First(c => c.StartsWith("Label: " + label)))
            .Distinct().ElementAt(nth).Substring(7 + label.Length);
    }

    [Fact]
    public void CatchAllRunCatchesBlocksThenRepeatsFromCountdown()
    {
        GameProcess game = Game("Catch All");
        GameProcess.WriteSong(Path.Combine(game.Music, "song.wav"), 7, Clicks);
        game.Run("click Select Song\nclick song.wav\nclick PLAY!\nwait 2.5\nkey Escape\nwait 6.5\naxis Horizontal 1\n" +
                 "click Repeat\nclick Main Menu\nclick QUIT\n", 120);

        // Accepts any of the three analysis statuses, so the check holds whichever one a screen
        // capture caught.
        Assert.True(new[] { "Idle", "Decoding", "Analyzing" }.Any(status => game.Shown("Label: " + status)));
        Assert.True(game.Shown("Label: Generating Track"));
        Assert.True(game.Shown("Label: Press \"ESC\" to skip Intro"));
        // Finds the echoed key line, then skips gui| lines, so the next log line after Escape must
        // be the end of the intro.
        Assert.Equal("intro done", game.Lines.SkipWhile(l => l != "> key Escape").Skip(1).First(l => !l.StartsWith("gui|")));
        Assert.True(game.Shown("Label: 2.0") && game.Shown("Label: 1.0"));
        Assert.Equal("song.wav", Result(game, "Song: "));
        Assert.Equal("Catch All", Result(game, "GameMode: "));
        Assert.Equal("3 / 5", Result(game, "Collected Blocks: "));
        Assert.Equal("3 / 5", Result(game, "Blue Blocks: "));
        Assert.Equal("90", Result(game, "= Overall Points: "));
        Assert.Equal("60.00", Result(game, "Percent: "));
        // Takes the two characters after the first three of the time text; a text such as
        // "00:07:12" gives 7.
        double time = double.Parse(Result(game, "Time: ").Substring(3, 2));
        Assert.InRange(time, 6, 8);
        // Repeat: the same blocks again through the countdown, counts reset, the car still at the edge.
        Assert.Equal("0 / 5", Result(game, "Collected Blocks: ", 1));
        // One preroll for the first run and one for Repeat.
        Assert.Equal(2, game.Lines.Count(l => l == "start preroll"));
        // After QUIT the last capture is the menu that holds the Select Song button.
        Assert.Contains("Button: Select Song", game.Screens.Last());
    }

    [Fact]
    public void PointsRunScoresHitsAndRedBlockCostsAndBlurs()
    {
        GameProcess game = Game("Points", "analyzer_sensitivity=0.8");
        // The gains make the five clicks differ in loudness, which, with the sensitivity set
        // above, yields the one red, two blue and two green blocks counted below.
        GameProcess.WriteSong(Path.Combine(game.Music, "song.wav"), 7, Clicks, gains: new[] { 1, 0.24, 0.5, 1, 0.5 });
        // After the run, Select Song and BACK pass through the Files box, which the last assertion
        // looks for after the result screen.
        game.Run("click Select Song\nclick song.wav\nclick PLAY!\nwait 11.5\naxis Horizontal 1\nclick Select Song\nclick BACK\nclick QUIT\n", 120);

        Assert.Equal("1 / 1", Result(game, "red Blocks: "));
        Assert.Equal("1 / 2", Result(game, "Blue Blocks: "));
        Assert.Equal("1 / 2", Result(game, "Green Blocks: "));
        // +15, then the red block's -25, then +5 from a new streak; the difficulty factor (Medium) doubles it.
        Assert.Equal("-10", Result(game, "= Overall Points: "));
        Assert.True(game.Shown("Label: -10"));
        Assert.Contains("MotionBlur: on", game.Output);
        Assert.True(game.Screens.SkipWhile(s => !s.Contains("Box: Your Result")).Any(s => s.Contains("Box: Files")));
    }

    [Fact]
    public void HoldSpeedWithoutLivesSlowsTheSongOnEachMiss()
    {
        GameProcess game = Game("Hold Speed", "difficulty_index=3");
        GameProcess.WriteSong(Path.Combine(game.Music, "song.wav"), 6, new[] { 0.5, 1.0, 1.5, 2.0, 2.5, 3.0 });
        // The axis is set before the song is chosen, so the car stays at the edge and all six
        // blocks are missed.
        game.Run("axis Horizontal 1\nclick Select Song\nclick song.wav\nclick PLAY!\nclick Main Menu\nclick QUIT\n", 120);

        Assert.Equal("0 / 6", Result(game, "Collected Blocks: "));
        Assert.True(game.Shown("Label: -90"));
        Assert.Equal("-360", Result(game, "= Overall Points: "));
        // Six blue misses take the pitch to 0.7, so the 6 s song runs well over 7 s.
        Assert.True(double.Parse(Result(game, "Time: ").Substring(3, 5).Replace(':', '.'), System.Globalization.CultureInfo.InvariantCulture) > 7);
    }

    [Fact]
    public void PauseAppliesEachControlAtOnceThenStopShowsResults()
    {
        GameProcess game = Game("Catch All");
        GameProcess.WriteSong(Path.Combine(game.Music, "song.wav"), 7, new[] { 1.0, 3.0, 3.5, 6.0 });
        // Escape pauses after the run has ended its blocks. The three slides and two toggles set
        // the controls that Continue keeps, and the second Escape opens the pause box again for
        // STOP!.
        game.Run("click Select Song\nclick song.wav\nclick PLAY!\nwait 10.3\nkey Escape\nslide 1 0.3\nslide 2 0.2\nslide 3 0.25\n" +
                 "click On/Off #1\nclick On/Off #2\nwait 0.5\nclick Continue\nwait 2.2\nkey Escape\nclick STOP!\nclick Main Menu\nclick QUIT\n", 120);

        Assert.True(game.Shown("Box: Paused!"));
        Assert.Contains("setVolume: 0.3", game.Output);
        Assert.Contains("The Light: shadows None", game.Output);
        Assert.Contains("GlowEffect: off", game.Output);
        Assert.True(game.Shown("Toggle: On/Off (off)"));
        // Blocks hit after Continue sound at the new effect volume; STOP! ends the run before its last blocks.
        Assert.Contains("ObstacleBlue(Clone): sound at volume 0.20", game.Output);
        Assert.Equal("3 / 4", Result(game, "Collected Blocks: "));
        // The values set in the pause box are saved to the prefs file.
        Assert.Equal("0.3", game.Pref("song_volume"));
        Assert.Equal("0.2", game.Pref("effect_volume"));
        Assert.Equal("4", game.Pref("mouse_sensitivity"));
        Assert.Equal("0", game.Pref("shadows"));
        Assert.Equal("0", game.Pref("glow"));
    }

    [Fact]
    public void SkateControlSteersBySensorsSentByUdpAndQuitEndsItsThread()
    {
        GameProcess game = Game("Catch All", "skate_control=1");
        GameProcess.WriteSong(Path.Combine(game.Music, "song.wav"), 4, new[] { 1.0, 1.5, 2.0 });
        // Binds the loopback port the game sends to, so the thread below can read its first
        // datagram and learn its reply address.
        using (System.Net.Sockets.UdpClient board = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 12345)))
        {
            bool running = true;
            byte[] hello = null;
            System.Threading.Thread sender = new System.Threading.Thread(() =>
            {
                System.Net.IPEndPoint from = null;
                // Blocks until the game's first datagram arrives. Its sender becomes the address
                // for every sensor packet.
                hello = board.Receive(ref from);
                // Eight bytes: two floats, 0 and 1024, sent unchanged in every packet.
                byte[] sensors = System.BitConverter.GetBytes(0f).Concat(System.BitConverter.GetBytes(1024f)).ToArray();
                // Sends every 20 ms until Run returns and clears running. IsBackground keeps the
                // loop from holding the test process open.
                while (running) { board.Send(sensors, 8, from); System.Threading.Thread.Sleep(20); }
            }) { IsBackground = true };
            sender.Start();
            game.Run("click Select Song\nclick song.wav\nclick PLAY!\nclick Main Menu\nclick QUIT\n", 120);
            running = false;
            // The game's first datagram must start with the float 1.
            Assert.Equal(1f, System.BitConverter.ToSingle(hello, 0));
        }
        // With the sent sensor values the car never collects a block of the middle lane.
        Assert.Equal("0 / 3", Result(game, "Collected Blocks: "));
        Assert.Contains("WiringTracker couldn't connect. No data available!", game.Output);
    }
}
