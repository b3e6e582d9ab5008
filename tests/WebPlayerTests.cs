using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

/// Job 9: the web player. A page server on 127.0.0.1 serves the song and its ".anal"; the start program is given
/// the page's address and reads both through WWW.
public class WebPlayerTests
{
    sealed class PageServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// A fresh folder per server; it is only created when AddSong first writes into it.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "pages-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled by the serving thread under a lock on the list and read by the test after Run.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        public readonly string Address;

        public PageServer()
        {
            // Port 0 lets the system pick a free port. The probe is stopped so HttpListener can
            // take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Address);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Once Dispose closes the listener, GetContext throws and the serving thread ends.
                try { context = listener.GetContext(); } catch (Exception) { return; }
                // The query is cut off, so "game.html?songfile=songs/a.wav" is recorded as
                // "/game.html".
                string path = context.Request.RawUrl.Split('?')[0];
                lock (Requests) Requests.Add(path);
                // Empty segments are dropped, so "/Assets/Audio//testOgg.ogg.anal" still maps to
                // Root/Assets/Audio/testOgg.ogg.anal, while Requests keeps the double slash.
                string file = Path.Combine(Root, string.Join("/", path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)));
                // A missing file gets status 404 and this HTML body, which the second test expects
                // in the game's output.
                byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("<html><body>Object not found!</body></html>");
                context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// A song with clicks and the ".anal" the game reads back: band rises peaking on the clicks' buffers.
        public void AddSong(string path, double seconds, double[] clicks)
        {
            string file = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            GameProcess.WriteSong(file, seconds, clicks);
            // Counts 512-sample buffers at 44100 Hz, plus one. For 8 s this is 352800 / 512 = 689
            // + 1 = 690, and the segments are 690 / 86 + 1 = 9.
            int length = (int)(seconds * 44100) / 512 + 1, segments = length / 86 + 1;
            // Buffer index of each click; 4.5 s gives 198450 / 512, which is 387.
            int[] beats = clicks.Select(c => (int)(c * 44100) / 512).ToArray();
            using (BinaryWriter w = new BinaryWriter(File.Create(file + ".anal")))
            {
                // Layout: buffer count, band count 6, six bands of one float per buffer, then
                // segment count and one zero float per segment.
                w.Write(length);
                w.Write(6);
                for (int band = 0; band < 6; band++)
                    for (int i = 0; i < length; i++) w.Write(beats.Contains(i) ? 1f : 0.01f * (i % 3));
                w.Write(segments);
                for (int i = 0; i < segments; i++) w.Write(0f);
            }
        }

        public void Dispose() { listener.Close(); }
    }

    [Fact]
    public void PlayReadsSongAndAnalysisOfThePagesSongfile()
    {
        using (PageServer server = new PageServer())
        {
            server.AddSong("songs/a.wav", 8, new[] { 4.5, 5.0, 6.5 });
            GameProcess game = new GameProcess("num_lanes=1", "game_mode=Catch All");
            // The songfile query names the song relative to the page address.
            game.Run("click Play\nclick Main Menu\nwait 0.5\nquit\n", 90, server.Address + "game.html?songfile=songs/a.wav");

            Assert.Contains("Button: Settings", game.Screens.First());
            Assert.Contains("/songs/a.wav.anal", server.Requests);
            Assert.Contains("/songs/a.wav", server.Requests);
            Assert.True(game.Shown("Label: ReadAnalysisFile"));
            Assert.Contains("URMain: sound at volume 0.95", game.Output);
            Assert.Equal("Label: Collected Blocks: 3 / 3", game.ScreenWith("Box: Your Result").First(c => c.Contains("Collected")));
            // The folder part of songfile is saved as the song path.
            Assert.Equal("songs", game.Pref("path"));
        }
    }

    [Fact]
    public void WithoutSongfilePlayUsesTestFileAndMissingAnalysisIsLogged()
    {
        using (PageServer server = new PageServer())
        {
            server.AddSong("Assets/Audio/testOgg.ogg", 7, new[] { 4.0 });
            GameProcess game = new GameProcess("num_lanes=1");
            game.Run("click Play\nclick Main Menu\nwait 0.5\nquit\n", 90, server.Address + "game.html");
            // Without songfile the game asks for the test file; its analysis request carries a
            // double slash.
            Assert.Contains("/Assets/Audio//testOgg.ogg.anal", server.Requests);
            Assert.Contains("Label: Song: testOgg.ogg", game.ScreenWith("Box: Your Result"));

            // A songfile that is not on the server gets 404, so the error is logged and no track
            // is generated.
            game.Run("click Play\nwait 3\nquit\n", 60, server.Address + "game.html?songfile=songs/none.wav");
            Assert.Contains("www error: ", game.Output);
            Assert.Contains("Object not found!", game.Output);
            Assert.False(game.Shown("Label: Generating Track"));
        }
    }
}
