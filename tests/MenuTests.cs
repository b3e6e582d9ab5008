/*
 * Starts the game program through GameProcess with scripted clicks and keys, then checks the
 * screens it printed and the prefs file it left behind. Each test gets a fresh home folder, so
 * prefs start empty unless they are passed to the constructor. A second Run on the same
 * GameProcess reuses that folder, which is how keeping settings across starts is checked. Screen
 * lines are compared whole, with the selected grid entry between > and <.
 */
using System.IO;
using System.Linq;
using Xunit;

/// Jobs 1 to 3: the main menu, the settings and the song selection, driven through the start program.
public class MenuTests
{
    [Fact]
    public void MainMenuKeepsGameModeAndSettingsAcrossStarts()
    {
        GameProcess game = new GameProcess();
        // Points and then Hold Speed are chosen, so only the last choice, Hold Speed, should end
        // up in game_mode.
        game.Run("click Points\nclick Hold Speed\nclick QUIT\n");
        // With no prefs given, the very first screen shows the default mode, Catch All, as
        // selected.
        Assert.Contains("Grid: >Catch All< | Points | Hold Speed", game.Screens.First());
        Assert.True(game.Shown("Label: v. 1.0.1"));
        Assert.True(game.Shown("Grid: Catch All | >Points< | Hold Speed"));
        Assert.Equal("Hold Speed", game.Pref("game_mode"));

        // The second start reads the prefs the first one wrote, so its first screen must already
        // select Hold Speed.
        game.Run("click QUIT\n");
        Assert.Contains("Grid: Catch All | Points | >Hold Speed<", game.Screens.First());
    }

    [Fact]
    public void SettingsPresetsAndDialogsAreAppliedAndKept()
    {
        GameProcess game = new GameProcess();
        // Each dialog is opened twice: the first choice is cancelled and must leave no trace, and
        // the second is accepted. Easy is the last preset clicked, after Insane.
        game.Run("click Settings\nclick Insane\nclick Set Resolution\nclick 640*480\nclick Cancel\n" +
                 "click Set Resolution\nclick 800*600\nclick Accept\nclick Set Quality Level\nclick Fastest\nclick Cancel\n" +
                 "click Set Quality Level\nclick Simple\nclick Accept\nclick Easy\nclick BACK\nclick QUIT\n");
        Assert.True(game.Shown("Grid: Easy | Medium | Hard | >Insane<"));
        Assert.True(game.Shown("Grid: 640*480 | >800*600< | 1024*768"));
        // Only the accepted 800*600 reaches the screen; the cancelled 640*480 never does.
        Assert.Contains("Screen: 800x600 fullscreen", game.Output);
        Assert.DoesNotContain("Screen: 640x480", game.Output);
        // The index is the entry's position in the grid: 800*600 is the second of 640*480, 800*600
        // and 1024*768.
        Assert.Equal("1", game.Pref("resolution_index"));
        Assert.Equal("2", game.Pref("quality_level"));
        Assert.Equal("0", game.Pref("difficulty_index"));
        // Three lanes and 0.45 are the values the test expects once Easy, the last preset clicked,
        // has been applied.
        Assert.Equal("3", game.Pref("num_lanes"));
        Assert.Equal("0.45", game.Pref("analyzer_sensitivity"));
        Assert.Contains("Button: Select Song", game.Screens.Last());
    }

    [Fact]
    public void SongSelectionWalksFoldersAndOffersPlayForAllowedFiles()
    {
        GameProcess game = new GameProcess();
        // The thirty b folders make the list long enough to scroll, and the mixed case checks the
        // sort order.
        foreach (string d in new[] { "Rock", "ambient", "Jazz", "Zydeco" }) Directory.CreateDirectory(Path.Combine(game.Music, d));
        for (int i = 0; i < 30; i++) Directory.CreateDirectory(Path.Combine(game.Music, "b" + i.ToString("00")));
        foreach (string f in new[] { "a.mp3", "b.ogg", "c.wav", "d.flac", "e.txt", "f.mid" })
            File.WriteAllText(Path.Combine(game.Music, "Jazz", f), "");
        game.Run("click Select Song\nkey Z\nwait 0.2\nclick Jazz\nwait 0.3\nclick c.wav\nwait 0.3\nclick UP\nclick BACK\nclick QUIT\n");

        // An ordinal sort would put Jazz, Rock and Zydeco before ambient; starting with ambient
        // and b00 shows the folders are sorted ignoring case.
        string folders = game.Screens.First(s => s.Any(c => c.Contains("Rock"))).First(c => c.StartsWith("Grid:"));
        Assert.StartsWith("Grid: ambient | b00 | b01", folders);
        Assert.True(folders.IndexOf("Jazz") < folders.IndexOf("Rock") && folders.IndexOf("Rock") < folders.IndexOf("Zydeco"));
        // Typing Z shows a z label and scrolls the list away from its top, 0,0.
        Assert.True(game.Screens.Any(s => s.Contains("Label: z") && s.Any(c => c.StartsWith("ScrollView: 0,") && c != "ScrollView: 0,0")));
        // Shown matches whole lines, so the grid holds exactly these four files: the .txt and the
        // .mid are both left out.
        Assert.True(game.Shown("Grid: a.mp3 | b.ogg | >c.wav< | d.flac"));
        Assert.DoesNotContain("e.txt", game.Output);
        Assert.True(game.Screens.Any(s => s.Contains("Grid: a.mp3 | b.ogg | >c.wav< | d.flac") && s.Contains("Button: PLAY!")));
        // After UP the file grid has no selection, and PLAY! is no longer offered.
        Assert.True(game.Screens.Any(s => s.Contains("Grid: a.mp3 | b.ogg | c.wav | d.flac") && s.Contains("Button: BACK") && !s.Contains("Button: PLAY!")));
        // After UP the current folder is Music again, and that is the folder saved as path.
        Assert.Equal(game.Music, game.Pref("path"));
    }

    [Fact]
    public void SavedSettingsOutOfRangeFallBackToDefaults()
    {
        // Every value is out of range except quad_width=0.5, which is expected to be kept as
        // given.
        GameProcess game = new GameProcess("num_lanes=20", "analyzer_sensitivity=3", "quad_width=0.5", "skybox_index=7", "car_index=3",
                                           "difficulty_index=9", "resolution_index=99", "game_mode=Drift");
        game.Run("click QUIT\n");
        Assert.Contains("Grid: >Catch All< | Points | Hold Speed", game.Screens.First());
        Assert.Equal("4", game.Pref("num_lanes"));
        Assert.Equal("0.5", game.Pref("analyzer_sensitivity"));
        Assert.Equal("0.5", game.Pref("quad_width"));
        Assert.Equal("0", game.Pref("skybox_index"));
        Assert.Equal("0", game.Pref("car_index"));
        Assert.Equal("1", game.Pref("difficulty_index"));
        Assert.Equal("2", game.Pref("resolution_index"));
    }
}
