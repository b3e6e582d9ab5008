/*
 * Game mode in which the song's playback speed is what the player must keep up. Once the spare
 * lives are used, misses slow the song down, and hits speed it back up towards normal. The number
 * of lives comes from the difficulty setting. Each pitch change is applied to the AudioSource on
 * URMain and passed on to the audio player. Obstacles are built as in CatchAll, with green and
 * blue blocks only.
 */
using UnityEngine;
using System;
using System.Collections;

public class URHoldSpeed : URGameMode {

    AudioSource mainSong;
    int lives = 3;
    int maxLives = 3;

	// Use this for initialization
    public URHoldSpeed()
    {
        name = "HoldSpeed";
        stats = new GameStats(AudioAnalyzer.Instance.getBeatIndices().Count, URConfig.instance().getGameModeName());
        pointsFactor = 1;
        hitsInARow = 0;
        mainSong = GameObject.Find("URMain").GetComponent<AudioSource>();
        Debug.Log("diff index: " + URConfig.instance().difficulty_index);
        // Difficulty 0 to 3 gives 3, 2, 1 and 0 lives; any other index gives 2.
        switch (URConfig.instance().difficulty_index)
        {
            case 0:
                maxLives = 3;
                lives = 3;
                break;
            case 1:
                maxLives = 2;
                lives = 2;
                break;
            case 2:
                maxLives = 1;
                lives = 1;
                break;
            case 3:
                maxLives = 0;
                lives = 0;
                break;
            default:
                maxLives = 2;
                lives = 2;
                break;
        }
    }
    public override void notifyHit(int type_)
    {
        base.notifyHit(type_);
        // Lives come back only while the song is at full speed, and pitch is exactly 1.0 after the
        // cap below sets it. This check runs before the raise, so the hit that brings the song to
        // full speed does not restore a life; the next hit does.
        if (mainSong.pitch == 1.0f && lives<maxLives)
        {
            lives++;
        }
        switch (type_)
        {
            case 0:
                stats.greenHits++;
                stats.points += 5 * pointsFactor;
                Dynamic3DText.Create("+ " + 5 * pointsFactor, 1, Dynamic3DText.GREEN);
                mainSong.pitch += 0.02f;
                break;
            case 1:
                stats.blueHits++;
                stats.points += 15 * pointsFactor;
                Dynamic3DText.Create("+ " + 15 * pointsFactor, 2, Dynamic3DText.BLUE);
                mainSong.pitch += 0.05f;
                break;
            default:
                break;
        }
        // Example: a pitch of 0.98 plus a blue hit's 0.05 is held at 1.0.
        if (mainSong.pitch > 1.0f)
        {
            mainSong.pitch = 1.0f;
        }
        AudioPlayer.Instance.SetSpeed(mainSong.pitch);
        // The hit block is taken to be the front of the queue.
        obstacles.RemoveAt(0);
    }
    public override void notifyMiss(int type_)
    {
        base.notifyMiss(type_);
        // While a life remains, a miss of any type spends it with no loss of points or speed. The
        // base call has still reset the streak for any miss that is not red.
        if (lives >= 1)
        {
            lives--;
            return;
        }
        switch (type_)
        {
            case 0:
                stats.points -= 5;
                mainSong.pitch -= 0.02f;
                Dynamic3DText.Create("- 5", 1, Dynamic3DText.RED);
                break;
            case 1:
                stats.points -= 15;
                mainSong.pitch -= 0.05f;
                Dynamic3DText.Create("- 15", 2, Dynamic3DText.RED);
                break;
            default:
                break;
        }
        // Example: a pitch of 0.52 less a blue miss's 0.05 is held at 0.5.
        if (mainSong.pitch < 0.5f)
        {
            mainSong.pitch = 0.5f;
        }
        AudioPlayer.Instance.SetSpeed(mainSong.pitch);
    }


    public override IEnumerator CreateObstacles()
    {
        CreateObstaclesUnThreaded();
        yield return new WaitForFixedUpdate();
    }

    private void CreateObstaclesUnThreaded()
    {
        AudioAnalyzer analyzer = AudioAnalyzer.Instance;

        // Reading beat indices
        ArrayList beatIndices = analyzer.getBeatIndices();

        CalculateSumsAndBorders();

        float sensitivity = URConfig.instance().analyzer_sensitivity;
        float lowLimit = 1f - sensitivity;
        // Same colour split as CatchAll: green runs up to 65% of the sensitivity range above
        // lowLimit, beats below lowLimit included, and blue covers the rest.
        float greenLimit = lowLimit + 0.65f * sensitivity;
        foreach (int bufferPos in beatIndices)
        {
            int lane = FindLane(bufferPos);
            GameObject obstacle = null;
            if (analyzer.GetBeatAt(bufferPos) < greenLimit)
            {
                obstacle = ObstacleFactory.Instance.Create(bufferPos, "ObstacleGreen", lane);
                stats.greenBlocks++;
            }
            if (analyzer.GetBeatAt(bufferPos) >= greenLimit)
            {
                obstacle = ObstacleFactory.Instance.Create(bufferPos, "ObstacleBlue", lane);
                stats.blueBlocks++;
            }
            obstacle.transform.parent = TrackGenerator.instance()._group.transform;
            savedObstacles.Add(obstacle.GetComponent<Obstacle>());
        }
        obstacles = (ArrayList)savedObstacles.Clone();
        Debug.Log("hold speed obstacles done");
    }
    public override string getStats()
    {
        DateTime date = new DateTime();
        date = date.AddMilliseconds(stats.time * 1000d);
        // Speed is shown as the pitch in percent, so 0.9 shows as 90.
        string str = "Speed: " + mainSong.pitch*100 + "\nTime: " + date.ToString("mm:ss:ff");
        str += "\nLives: " + lives;
        return str;
    }

    public override void GUIFunction()
    {
        base.GUIFunction();
    }
}
