using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The rules the runs rest on, through the game modes in this process: scoring and the streak multiplier, lane
/// borders, Hold Speed's lives and pitch, misses 4 buffers after a block, the track's rows and the car in the
/// pre-roll. The in-process collection keeps these
/// apart from PluginTests, since the analyzer, player and track generator are singletons.
[Collection("in-process")]
public class RuleTests
{
    static readonly AudioSource Song;
    static readonly string SongPath = Path.Combine(Path.GetTempPath(), "rule-test-" + System.Guid.NewGuid().ToString("N") + ".wav");

    static RuleTests()
    {
        GameObject main = GameObject.Find("URMain") ?? new GameObject("URMain");
        if (main.GetComponent<AudioPlayer>() == null) main.AddComponent<AudioPlayer>();
        Song = main.GetComponent<AudioSource>();
        GameProcess.WriteSong(SongPath, 6, new[] { 0.5, 1.0, 1.5, 2.0, 2.5, 3.0, 3.5, 4.0, 4.5 }, 3, gains: new[] { 1, 0.6, 1, 0.6, 1, 0.6, 1, 0.6, 1 });
        AudioAnalyzer.Instance.Analyze(SongPath, 0.5f);
        while (AudioAnalyzer.Instance.isRunning) System.Threading.Thread.Sleep(20);
    }

        /// Opens the protected parts of a game mode: its queue of blocks, streak and lane rules.
    class Points : URPoints
    {
        public void Queue(params int[] indices) { obstacles = new ArrayList(indices.Select(i => (object)Block(i, 0)).ToArray()); }
        public int Lane(int buffer) { return FindLane(buffer); }
        public float[] Borders { get { CalculateSumsAndBorders(); return borders; } }
        public int Factor { get { return pointsFactor; } }
    }

    class HoldSpeed : URHoldSpeed
    {
        public void Queue(int n) { obstacles = new ArrayList(Enumerable.Range(0, n).Select(i => (object)Block(i, 0)).ToArray()); }
    }

    class Race : URRace
    {
        public void Queue(params int[] indices) { obstacles = new ArrayList(indices.Select(i => (object)Block(i, 0)).ToArray()); }
        public int Pending { get { return obstacles.Count; } }
    }

    /// Once: a second Generate would clear decals that only the in-game state makes.
    static void GenerateTrack()
    {
        if (TrackGenerator.instance().isReady) return;
        IEnumerator track = TrackGenerator.instance().Generate(AudioAnalyzer.Instance.numOfSegments, 12, AudioAnalyzer.numOfLinesInSegment, 2, 1.5f);
        while (track.MoveNext()) { }
    }

    static Obstacle Block(int index, int type)
    {
        Obstacle o = new GameObject("block").AddComponent<Obstacle>();
        o.index = index;
        o.type = type;
        return o;
    }

    [Fact]
    public void HitsScoreByColourWithStreakMultiplierAndMissesBreakTheStreak()
    {
        Points mode = new Points();
        mode.Queue(new int[70]);
        for (int i = 0; i < 9; i++) mode.notifyHit(0);
        Assert.Equal(45, mode.stats.points);
        mode.notifyHit(0);
        Assert.Equal(55, mode.stats.points);            // the 10th hit in a row doubles
        mode.notifyHit(1);
        Assert.Equal(85, mode.stats.points);            // blue 15 x 2
        mode.notifyMiss(2);
        Assert.Equal(2, mode.Factor);                   // letting a red block pass keeps the streak
        mode.notifyHit(2);
        Assert.Equal(60, mode.stats.points);            // red costs 25 and breaks the streak
        Assert.Equal(1, mode.Factor);
        for (int i = 0; i < 50; i++) mode.notifyHit(0);
        Assert.Equal(5, mode.Factor);                   // 10, 20, 35, 50 in a row: at most 5
        mode.notifyMiss(0);
        Assert.Equal(1, mode.Factor);
        Assert.Equal(60, mode.stats.greenHits);
        Assert.Equal(1, mode.stats.redHits);
    }

    [Fact]
    public void BlocksAreMissedMoreThanFourBuffersAfterTheirIndex()
    {
        AudioPlayer.Instance.Load(SongPath);            // stopped at buffer 0
        Points mode = new Points();
        mode.Queue(new int[10]);
        for (int i = 0; i < 10; i++) mode.notifyHit(0);
        mode.Queue(-4);
        mode.update();
        Assert.Equal(2, mode.Factor);                   // 4 buffers past the block: not yet missed
        mode.Queue(-5);
        mode.update();
        Assert.Equal(1, mode.Factor);                   // further past: missed, the streak is broken

        Race race = new Race();
        race.Queue(-5, 100);
        race.notifyHit(1);
        Assert.Equal(15, race.stats.points);            // flat scoring
        Assert.Equal(1, race.Pending);                  // the hit block left the queue,
        race.update();
        Assert.Equal(1, race.Pending);                  // so it is not missed too
    }

    [Fact]
    public void LaneBordersSplitBlocksByBeatAndCurveAndBlocksStandInTheirLane()
    {
        URConfig config = URConfig.instance();
        config.num_lanes = 3;
        config.easy_blocks = false;
        GenerateTrack();
        Points mode = new Points();
        float[] borders = mode.Borders;
        Assert.Equal(2, borders.Length);
        Assert.True(borders[0] <= borders[1]);
        foreach (int beat in AudioAnalyzer.Instance.getBeatIndices())
        {
            float sum = AudioAnalyzer.Instance.GetBeatAt(beat) * Mathf.Abs(TrackGenerator.instance().GetCurveAngleAt(beat));
            Assert.Equal(borders.Count(b => sum >= b), mode.Lane(beat));
        }
        // Easy blocks: a block stands at most one lane away from the block before it.
        int[] beats = AudioAnalyzer.Instance.getBeatIndices().Cast<int>().ToArray();
        int left = beats.First(b => mode.Lane(b) == 0), right = beats.First(b => mode.Lane(b) == 2);
        config.easy_blocks = true;
        Points easy = new Points();
        Assert.Equal(2, easy.Borders.Length);
        Assert.Equal(0, easy.Lane(left));
        Assert.Equal(1, easy.Lane(right));
        config.easy_blocks = false;

        // Beats weaker than the lowest colour limit (1 - sensitivity) get the lowest colour too.
        config.analyzer_sensitivity = 0.3f;
        Assert.Contains(beats, b => AudioAnalyzer.Instance.GetBeatAt(b) < 0.7f);
        foreach (URGameMode other in new URGameMode[] { new URCatchAll(), new HoldSpeed() })
        {
            IEnumerator create = other.CreateObstacles();
            while (create.MoveNext()) { }
            Assert.Equal(beats.Length, other.stats.greenBlocks + other.stats.blueBlocks);
        }
        TrackGenerator._obstacles.Clear();
        IEnumerator blocks = mode.CreateObstacles();
        while (blocks.MoveNext()) { }
        Obstacle first = (Obstacle)TrackGenerator._obstacles[0];
        float x = (mode.Lane(first.index) + 0.5f) / 3;
        Assert.True(Vector3.Distance(TrackGenerator.instance().getPosAt(first.index, x), first.transform.position) < 0.01f);
        Assert.Equal(AudioAnalyzer.Instance.getBeatIndices().Count, TrackGenerator._obstacles.Count);
        Assert.Equal(beats.Count(b => AudioAnalyzer.Instance.GetBeatAt(b) < 0.73f), mode.stats.redBlocks);
        config.analyzer_sensitivity = 0.5f;
    }

    [Fact]
    public void SegmentsLastRowHasTheNormalForwardAndCurveOfTheRowBefore()
    {
        GenerateTrack();
        TrackSegment segment = TrackGenerator.instance().GetSegment(0);
        int last = segment._numVQuads;
        Assert.True(Vector3.Dot(segment.getNormalAt(last), segment.getNormalAt(last - 1)) > 0.99f);
        Assert.True(Vector3.Dot(segment.getForwardAt(last), segment.getForwardAt(last - 1)) > 0.99f);
        Assert.InRange(segment.GetCurveAngleAt(last), segment.GetCurveAngleAt(last - 1) - 1, segment.GetCurveAngleAt(last - 1) + 1);
    }

    [Fact]
    public void CarIsPlacedAcrossTheTrackInThePreRollNotMovedFurther()
    {
        GenerateTrack();
        AudioPlayer.Instance.Load(SongPath);            // stopped at buffer 0
        URStateBasic preRoll = GameObject.Find("URMain").AddComponent<URStateBasic>();
        preRoll._name = "PreRoll";
        URStateManager.instance().pushState(preRoll);
        VehicleMover car = new GameObject("car").AddComponent<VehicleMover>();
        car.xPos = 1;
        System.Reflection.MethodInfo update = typeof(VehicleMover).GetMethod("Update", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        update.Invoke(car, null);
        update.Invoke(car, null);
        URStateManager.instance().popState();
        Assert.Equal(TrackGenerator.instance().getPosAt(0, 1f).x, car.transform.position.x, 3);
        Assert.True(car.transform.position.x > 1);      // at the right edge, not the middle
    }

    [Fact]
    public void HoldSpeedLivesAbsorbMissesThenPitchFallsAndHitsRaiseIt()
    {
        URConfig.instance().difficulty_index = 1;
        Song.pitch = 1;
        HoldSpeed mode = new HoldSpeed();
        mode.Queue(10);
        mode.notifyMiss(1);
        mode.notifyMiss(1);
        Assert.Equal(1f, Song.pitch);                   // Medium: two lives
        mode.notifyMiss(1);
        mode.notifyMiss(0);
        Assert.Equal(0.93f, Song.pitch, 3);
        Assert.Equal(-20, mode.stats.points);
        mode.notifyHit(1);
        mode.notifyHit(1);
        Assert.Equal(1f, Song.pitch);                   // capped at normal speed
        for (int i = 0; i < 12; i++) mode.notifyMiss(1);
        Assert.Equal(0.5f, Song.pitch);                 // held at half speed
        Song.pitch = 1;
        AudioPlayer.Instance.SetSpeed(1);
    }
}
