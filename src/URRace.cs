using UnityEngine;
using System;

/// <summary>
/// Flat scoring with no multiplier, so hits do not count towards the streak. A hit block leaves
/// obstacles, so update does not count it as missed too.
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
        obstacles.RemoveAt(0);
    }
}
