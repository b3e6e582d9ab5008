/*
 * Holds the counters for one game-mode run: block totals set while obstacles are generated, plus
 * hits, points and time gathered during play.
 */
using UnityEngine;

public class GameStats 
{    
    public int numBlocks;
    public int blueHits;
    public int redHits;
    public int greenHits;
    public int blueBlocks;
    public int redBlocks;
    public int greenBlocks;
    public float time;
    public int points;
    public string gameMode;
    
	public GameStats(int numBlocks_, string gameMode_)
	{
        gameMode = gameMode_;
        numBlocks = numBlocks_;
        greenBlocks = 0;
        blueBlocks = 0;
        redBlocks = 0;
        time = 0;
        blueHits = 0;
        greenHits = 0;
        redHits = 0;
    }
    /// <summary>
    /// Clears only the play results. Block totals, numBlocks and gameMode stay, since they describe
    /// the generated obstacles.
    /// </summary>
    public void reset()
    {
        points = 0;
        time = 0;
        blueHits = 0;
        greenHits = 0;
        redHits = 0;
    }
}
