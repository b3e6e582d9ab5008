/*
 * Base game mode. It tracks the hit streak and its multiplier, drops blocks the song has passed as
 * misses, lays out and draws the score HUD, and supplies the lane placement that subclasses use
 * when building obstacles. Subclasses fill savedObstacles in CreateObstacles and copy it into
 * obstacles, the queue of blocks still ahead. Both update and the subclasses' notifyHit consume
 * that queue from the front. Repeat refills the queue from the saved list so the same blocks can
 * be played again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class URGameMode 
{
    public GameStats stats;
    public string name;
    
    protected ArrayList obstacles;
    protected float[] sums;
    protected float[] borders;
    protected int pointsFactor;
    protected int hitsInARow;
    protected int lastLane = -1;
    protected ArrayList savedObstacles = new ArrayList();

    private Texture2D pointsScreenTex;
    private Rect pointsPos;
    private Rect pointsLabelPos;
    private Rect pointsGreenPos;
    private Rect pointsBluePos;
    private Rect multiPos;
    private GUISkin pointsSkin;

    private Rect songProgressPos;

	public URGameMode (){
        name = "Gamemode: None";
        stats = new GameStats(AudioAnalyzer.Instance.getBeatIndices().Count, URConfig.instance().getGameModeName());
        hitsInARow = 0;
        pointsFactor = 1;

        pointsScreenTex = Resources.Load("textures/GUI/points") as Texture2D;
        // HUD rects are fixed from the screen size at construction. The song bar spans the middle
        // 60% of the width along the bottom tenth of the screen. The points panel spans the middle
        // 40% along the top 15%.
        Vector2 screenCenter = new Vector2(Screen.width / 2, Screen.height / 2);
        songProgressPos.width = Screen.width * 0.6f;
        songProgressPos.x = screenCenter.x - songProgressPos.width / 2;
        songProgressPos.height = Screen.height * 0.1f;
        songProgressPos.y = Screen.height - songProgressPos.height;
        pointsPos.width = 0.4f * Screen.width;
        pointsPos.height = 0.15f * Screen.height;
        pointsPos.x = screenCenter.x - pointsPos.width / 2;
        pointsPos.y = 0;
        pointsLabelPos.width = pointsPos.width * 0.3f;
        pointsLabelPos.height = pointsPos.height * 0.3f;
        pointsLabelPos.x = screenCenter.x - pointsLabelPos.width / 2;
        pointsLabelPos.y = 0;
        pointsGreenPos.width = pointsPos.width * 0.15f;
        pointsGreenPos.height = pointsPos.height * 0.25f;
        pointsGreenPos.x = pointsPos.x + pointsPos.width*0.18f;
        pointsBluePos.width = pointsGreenPos.width;
        pointsBluePos.height = pointsGreenPos.height;
        pointsBluePos.x = pointsPos.xMax - pointsPos.width * 0.18f - pointsBluePos.width;

        multiPos.height = 0.15f * Screen.height;
        multiPos.width = 0.3f * Screen.width;
        multiPos.x = 0.1f * Screen.width;
        multiPos.y = 0 ;

        pointsSkin = Resources.Load("GUISkins/PointsGUI") as GUISkin;
	}
    
    /// <summary>
    /// The multiplier grows at streaks of 10, 20, 35 and 50, so it runs from 1 up to 5 and then
    /// stays at 5.
    /// </summary>
    public virtual void notifyHit ( int type_ )
    {
        hitsInARow++;
        if (hitsInARow == 10)
        {
            pointsFactor++;
        }
        if (hitsInARow == 20)
        {
            pointsFactor++;
        }
        if (hitsInARow == 35)
        {
            pointsFactor++;
        }
        if (hitsInARow == 50)
        {
            pointsFactor++;
        }
    }
	/// <summary>
	/// A missed block of any type other than red clears the streak and the multiplier. Missing a
	/// red block costs nothing here.
	/// </summary>
	public virtual void notifyMiss ( int type_ )
    {
        if (type_ != 2) // !RED
        {
            hitsInARow = 0;
            pointsFactor = 1;
        }
    }
	public virtual void update (){
        stats.time += Time.deltaTime;
        int bufferPos = AudioPlayer.Instance.GetBufferPosition();
        // Only the front block is checked, and at most one block is dropped per frame. A block is
        // dropped once the playhead is more than 4 buffers past its index.
        if (obstacles.Count > 0 && bufferPos > ((Obstacle)(obstacles[0])).index + 4)
        {
            notifyMiss(((Obstacle)(obstacles[0])).type);
            obstacles.RemoveAt(0);
        }
    }
    
    public virtual string getStats()
    {
        // Counts from DateTime zero, so 75.5 s formats as 01:15:50. The format has no hours field,
        // so 3725 s shows as 02:05:00.
        DateTime date = new DateTime();
        date = date.AddMilliseconds(stats.time * 1000d);
        return "Points: " + stats.points + "\nTime: " + date.ToString("mm:ss:ff");
    }

	public virtual IEnumerator CreateObstacles () {
        yield return new WaitForFixedUpdate();
    }
    public virtual void Repeat()
    {
        // ArrayList.Clone copies the list but not the Obstacle components in it, so the replayed
        // queue holds the same blocks.
        obstacles = (ArrayList)savedObstacles.Clone();
    }
    public virtual void GUIFunction()
    {
        // Fraction of the song played so far, from 0 to 1, used as the bar's fill.
        float bufferProgress      = (float)AudioPlayer.Instance.GetBufferPosition() / AudioAnalyzer.Instance.lengthInBuffers;
        GUIWidgets.SongProgressBar(songProgressPos, bufferProgress, false);

        GUI.DrawTexture(pointsPos, pointsScreenTex);
        GUI.Label(pointsGreenPos, stats.greenHits.ToString(), pointsSkin.GetStyle("GreenHits"));
        GUI.Label(pointsBluePos, stats.blueHits.ToString(), pointsSkin.GetStyle("BlueHits"));
        GUI.Label(pointsLabelPos, stats.points.ToString(), pointsSkin.GetStyle("Points"));
        GUIWidgets.MultiProgressBar(multiPos, pointsFactor);
    }
    protected void CalculateSumsAndBorders ()
    {
        AudioAnalyzer analyzer = AudioAnalyzer.Instance;

        // Reading beat indices
        ArrayList beatIndices = analyzer.getBeatIndices();

        // Calculating sums of each obstacle
        // and finding biggest sum 
        float maxSum = 0;
        sums = new float[beatIndices.Count];
        for (int i = 0; i < beatIndices.Count; i++)
        {
            // A beat's score is its strength times the absolute curve angle of the track at that
            // position.
            sums[i] = analyzer.GetBeatAt((int)(beatIndices[i])) * Mathf.Abs(TrackGenerator.instance().GetCurveAngleAt((int)(beatIndices[i])));
            maxSum = (sums[i] > maxSum) ? sums[i] : maxSum;
        }

        // Sorting sums in ascending order
        Array.Sort(sums);

        // Calculate borders
        int k = 0;
        // The step sums.Length / num_lanes is at least 1, also with fewer beats than lanes.
        borders = new float[URConfig.instance().num_lanes - 1];
        // The borders are the sorted sums taken at every step-th index, which splits the beats
        // into lanes of roughly equal count. Example: 10 beats and 3 lanes give a step of 3 and
        // borders sums[3] and sums[6]. Any border entry the loop does not reach stays 0.
        for (int i = 0; (i < sums.Length) && (k < borders.Length); i++)
        {
            if (i > 0 && i % Mathf.Max(1, sums.Length / URConfig.instance().num_lanes) == 0)
            {
                borders[k++] = sums[i];
            }
        }
    }
    protected int FindLane (int bufferPos)
        {
            // Find the lane on which the obstacle will spawn
            int lane = URConfig.instance().num_lanes-1;
            float sum = AudioAnalyzer.Instance.GetBeatAt(bufferPos) * Mathf.Abs(TrackGenerator.instance().GetCurveAngleAt(bufferPos));
            // Walks down from the top lane and stops at the first lane whose lower border the sum
            // reaches. With borders 2 and 5, a sum of 6 gives lane 2, 3 gives lane 1 and 1 gives
            // lane 0. With a single lane there are no borders, so the lane is 0.
            for (; lane > 0; lane--)
            {
                if (sum >= borders[lane - 1])
                {
                    break;
                }
            }
            // If easy_blocks true, we have to decrease difficulty level
            // Blocks can't spawn y change of more than one lane
            if (URConfig.instance().easy_blocks)
            {
                // lastLane is the lane of the block placed before this one.
                if (lastLane == -1 || lastLane == lane)
                {
                    lastLane = lane;
                    return lane;
                }
                // Example: a last lane of 0 and a found lane of 2 give lane 1.
                if (lane > lastLane)
                {
                    lane = lastLane + 1;
                }
                else if (lane < lastLane)
                {
                    lane = lastLane - 1;
                }
            }
            Mathf.Clamp(lane, 0, URConfig.instance().num_lanes);
            lastLane = lane;
            return lane;
        }
}
