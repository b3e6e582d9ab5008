/*
 * Game mode with green and blue blocks only, scoring hits with the base class's streak multiplier.
 * Obstacle creation runs in one step inside a coroutine. Lane borders are computed first. Then
 * each beat gets a lane and a colour from its strength, is parented to the track group and saved,
 * and the live queue becomes a copy of the saved list. Each hit removes the front entry of that
 * queue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class URCatchAll : URGameMode {
	// Use this for initialization
    public URCatchAll()
    {
        name = "CatchAll";
        // Replaces the stats the base constructor already created, taking the block count from the
        // beat list.
        stats = new GameStats(AudioAnalyzer.Instance.getBeatIndices().Count, URConfig.instance().getGameModeName());
        pointsFactor = 1;
        hitsInARow = 0;
    }
    public override void notifyHit(int type_)
    {
        // The base call raises the streak, and possibly the multiplier, before points are added.
        // So the 10th hit in a row already scores double: 10 for green, 30 for blue.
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

        // Must run before FindLane, which reads the borders this call sets.
        CalculateSumsAndBorders();

        foreach (int bufferPos in beatIndices)
        {
            GameObject obstacle = null;
            int lane = FindLane(bufferPos);

            float sensitivity = URConfig.instance().analyzer_sensitivity;
            float lowLimit = 1f - sensitivity;
            float greenLimit = lowLimit + 0.65f * sensitivity;
            // Beats below lowLimit are green too, so every beat gets a block. Example: at
            // sensitivity 0.4, green covers up to 0.86 and blue covers 0.86 and above.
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
    }
}
