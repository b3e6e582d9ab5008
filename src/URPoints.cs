/*
 * Game mode with red blocks to avoid, alongside green and blue ones. Green and blue hits score as
 * in CatchAll with the streak multiplier, while hitting red subtracts points and clears the
 * streak. Missing red does not break the streak, because the base notifyMiss skips that type.
 * Obstacle building splits the beats into three colour bands by strength.
 */
using UnityEngine;
using System;
using System.Collections;

public class URPoints : URGameMode {

    public URPoints()
    {
        name = "Points";
        stats = new GameStats(AudioAnalyzer.Instance.getBeatIndices().Count, URConfig.instance().getGameModeName());
        pointsFactor = 1;
        hitsInARow = 0;
    }
    public override void notifyHit(int type_)
    {
        base.notifyHit(type_);
        switch (type_)
        {
            case 0:
                stats.greenHits++;
                stats.points += 5 * pointsFactor;
                Dynamic3DText.Create("+ " + 5 * pointsFactor, 1, Dynamic3DText.GREEN);
                break;
            case 1:
                stats.blueHits++;
                stats.points += 15 * pointsFactor;
                Dynamic3DText.Create("+ " + 15 * pointsFactor, 2, Dynamic3DText.BLUE);
                break;
            // base.notifyHit has already counted this hit toward the streak. The reset below
            // therefore also undoes any multiplier step that call just took.
            case 2:
                stats.redHits++;
                stats.points -= 25;
                // The deduction is always 25, whatever the streak, and the text shows it.
                Dynamic3DText.Create("- 25", 3, Dynamic3DText.RED);
                hitsInARow = 0;
                pointsFactor = 1;
                break;
            default:
                break;
        }
        obstacles.RemoveAt(0);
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

        // Example: at sensitivity 0.5 and a lowLimit of 0.5, red runs up to 0.55 (beats below
        // lowLimit included), green from 0.55 to 0.825, and blue covers the rest.
        float sensitivity = URConfig.instance().analyzer_sensitivity;
        float lowLimit = 1f - sensitivity;
        // Example at sensitivity 0.8: lowLimit is 0.2, red covers beats below 0.28, green from
        // 0.28 to 0.72, and blue from 0.72 up.
        float redLimit = lowLimit + 0.1f * sensitivity;
        float greenLimit = lowLimit + 0.65f * sensitivity;
        foreach (int bufferPos in beatIndices)
        {
            int lane = FindLane(bufferPos);
            GameObject obstacle = null;
            // The three bands meet at redLimit and greenLimit without gaps or overlap.
            if (analyzer.GetBeatAt(bufferPos) < redLimit)
            {
                obstacle = ObstacleFactory.Instance.Create(bufferPos, "ObstacleRed", lane);
                stats.redBlocks++;
            }
            if (analyzer.GetBeatAt(bufferPos) >= redLimit && analyzer.GetBeatAt(bufferPos) < greenLimit)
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
        // The live queue is a copy, so hits and misses remove entries without touching
        // savedObstacles. Repeat copies that saved list again.
        obstacles = (ArrayList)savedObstacles.Clone();
    }
    
    public override void GUIFunction()
    {
        base.GUIFunction();
    }
}
