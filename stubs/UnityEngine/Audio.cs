// Stand-in for Unity's AudioSource, AudioClip and WWW (not Unity). There is no sound device: a playing source is a
// clock whose timeSamples advance with real time, the clip's frequency and the pitch. Clip lengths come from the
// song data through libsndfile. WWW fetches http(s) through WebClient, file:// and plain paths from disk.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        volatile bool ready;
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public bool isReadyToPlay { get { return ready; } }

        [StructLayout(LayoutKind.Sequential)]
        struct SF_INFO { public long frames; public int samplerate, channels, format, sections, seekable; }

        [DllImport("libsndfile.so.1")] static extern IntPtr sf_open(string path, int mode, ref SF_INFO info);
        [DllImport("libsndfile.so.1")] static extern int sf_close(IntPtr file);

        /// Reads the length and rate of encoded song data (any format libsndfile decodes).
        internal void SetData(byte[] data)
        {
            string tmp = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(tmp, data ?? new byte[0]);
                SF_INFO info = new SF_INFO();
                IntPtr f = sf_open(tmp, 0x10, ref info);
                if (f != IntPtr.Zero)
                {
                    sf_close(f);
                    samples = (int)info.frames;
                    frequency = info.samplerate;
                }
                else Debug.LogWarning("AudioClip: the data is no sound that can be decoded");
            }
            finally { File.Delete(tmp); }
            ready = true;
        }
    }

    [RequireComponent(typeof(Transform))]
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        bool playing, paused;
        double position;
        readonly Stopwatch clock = Stopwatch.StartNew();
        double lastTick;

        void Advance()
        {
            double now = clock.Elapsed.TotalSeconds;
            if (playing && !paused && clip != null)
                position = Math.Min(clip.samples, position + (now - lastTick) * clip.frequency * pitch);
            lastTick = now;
        }

        public int timeSamples { get { Advance(); return (int)position; } set { Advance(); position = value; } }

        public bool isPlaying
        {
            get { Advance(); return playing && !paused && clip != null && position < clip.samples; }
        }

        /// Resumes a paused source, restarts a stopped or finished one.
        public void Play()
        {
            Advance();
            if (!(playing && paused) || clip == null || position >= clip.samples) position = 0;
            playing = true;
            paused = false;
            Debug.Log(name + ": sound at volume " + volume.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
        }

        public void Pause() { Advance(); paused = true; }
        public void Stop() { Advance(); playing = false; paused = false; position = 0; }
    }

    public sealed class WWW
    {
        readonly string url;
        volatile bool done;
        byte[] content = new byte[0];
        string err;
        AudioClip clip;

        public WWW(string url)
        {
            this.url = Resolve(url);
            Thread t = new Thread(Fetch);
            t.IsBackground = true;
            t.Start();
        }

        /// A relative address is taken against Application.srcValue when that is a web address.
        static string Resolve(string url)
        {
            Uri page;
            if (!url.Contains("://") && Uri.TryCreate(Application.srcValue, UriKind.Absolute, out page)
                && (page.Scheme == "http" || page.Scheme == "https"))
                return new Uri(page, url).ToString();
            return url;
        }

        void Fetch()
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                    using (WebClient client = new WebClient()) content = client.DownloadData(url);
                else
                    content = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
            }
            catch (WebException e)
            {
                err = e.Message;
                if (e.Response != null)
                    using (Stream s = e.Response.GetResponseStream())
                    using (MemoryStream m = new MemoryStream()) { s.CopyTo(m); content = m.ToArray(); }
            }
            catch (Exception e) { err = e.Message; }
            lock (this)
            {
                done = true;
                if (clip != null) clip.SetData(content);
            }
        }

        public bool isDone { get { return done; } }
        public string error { get { return err; } }
        public byte[] bytes { get { return content; } }
        public string data { get { return Encoding.UTF8.GetString(content); } }

        /// The clip is filled once the download is done.
        public AudioClip audioClip
        {
            get
            {
                lock (this)
                {
                    if (clip == null)
                    {
                        clip = new AudioClip { name = Path.GetFileName(url) };
                        if (done) clip.SetData(content);
                    }
                    return clip;
                }
            }
        }
    }
}
