using UnityEngine;
using System;

/// <summary>
/// Flat scoring with no multiplier. This notifyHit never removes from obstacles, so update later
/// counts the same obstacle as missed.
/// </summary>
public class URRace : URGameMode {
	// Use this for initialization
	public URRace()
    {
        stats = new GameStats(AudioAnalyzer.Instance.getBeatIndices().Count, URConfig.instance().getGameModeName());
    }
    public override void notifyHit(int type_)
    {
        switch (type_)
        {
            case 0:
                stats.greenHits++;
                stats.points += 5;
                break;
            case 1:
                stats.blueHits++;
                stats.points += 15;
                break;
            default:
                break;
        }
    }
}
