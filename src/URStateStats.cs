/*
 * Results screen after a run. Start takes the run's stats from the in-game mode and pauses the
 * song, rewinding it first if it was not playing. OnGUI draws, inside a scroll view, the song, the
 * mode, the time, the block counts per colour, a points total scaled by difficulty, and a hit
 * percentage. It also draws buttons to repeat the run, pick another song or return to the main
 * menu.
 */
using System.Threading;
using System;
using UnityEngine;

public class URStateStats : URStateBasic {

	//ingame components
	private GameStats gs;
	private Vector2 statsScroll;
	Texture2D brightGUIBackGround;

	public URStateStats()
	{
	}

	void Start () {

		_name = "Stats";
		Screen.lockCursor = false;
		URStateIngame gameInstance = GameObject.Find("URMain").GetComponent<URStateIngame>();
		if(gameInstance == null){
			Debug.Log("Ingame not found");
		}
		else{
			gs = URStateIngame.gameMode.stats;
		}

		statsScroll = Vector2.zero;
		AudioPlayer ap = GameObject.Find("URMain").GetComponent<AudioPlayer>();
		// A playing song is paused where it is; a song that is not playing is rewound to the
		// start.
		if(ap.IsPlaying()){
			ap.Pause();
		}
		else{
			ap.Rewind();
			ap.Pause();
		}

		brightGUIBackGround = (Texture2D)Resources.Load("textures/bright_gui_background");
	}

	void Update(){
		
		if (this != URStateManager.instance().top())
			return;

	}


	void OnGUI()
	{

		if (this != URStateManager.instance().top())
			return;

		GUI.skin = GUISkins.instance().defaultSkin;

		Thread.Sleep(10);
		GUI.skin = GUISkins.instance().defaultMediumSkin;

		statsScroll = GUI.BeginScrollView(new Rect(100,150,Screen.width/2 + 20,500), statsScroll, new Rect(0,0,Screen.width/2,600), false, false);
		GUI.Box(new Rect(10,10,Screen.width/2, 600), "Your Result");


		GUI.Label(new Rect(10, 40, Screen.width/2, 40), "Song: " + URConfig.instance().file) ;
		GUI.Label(new Rect(10, 80, Screen.width/2, 40), "GameMode: " + URConfig.instance().getGameModeName()) ;

		DateTime dt = new DateTime();
		double time_in_ms = gs.time * 1000;

		// The time is added to DateTime's zero value only to format it, e.g. 83.45 s prints
		// 01:23:45; hours are not shown.
		dt = dt.AddMilliseconds(time_in_ms);

		GUI.Label(new Rect(10, 120, Screen.width/2, 40), "Time: " + dt.ToString("mm:ss:ff"));

		int all = gs.greenHits +  gs.blueHits + gs.redHits;

		GUI.Label(new Rect(10, 160, Screen.width/2, 40), "Collected Blocks: " + all + " / " + gs.numBlocks);
		GUI.Label(new Rect(10, 200, Screen.width/2, 40), "Green Blocks: " + gs.greenHits + " / " + gs.greenBlocks);
		GUI.Label(new Rect(10, 240, Screen.width/2, 40), "Blue Blocks: " + gs.blueHits + " / " + gs.blueBlocks);
		GUI.Label(new Rect(10, 280, Screen.width/2, 40), "red Blocks: " + gs.redHits + " / " + gs.redBlocks);

        // Difficulty index 0-3 becomes factor 1-4, e.g. index 2 with 500 points shows 1500.
        int difficultyFactor = URConfig.instance().difficulty_index + 1;

		GUIStyle HighLightStyle = new GUIStyle();
		HighLightStyle.normal.textColor = new Color(0.0f, 0.0f, 1.0f);
		HighLightStyle.alignment = TextAnchor.MiddleCenter;
		HighLightStyle.normal.background = brightGUIBackGround;

        // Counts only green and blue blocks and leaves red out, e.g. 30 + 10 hits of 40 + 20
        // blocks gives 66.67.
        float percent = (float)(gs.greenHits + gs.blueHits) / (gs.blueBlocks + gs.greenBlocks);
        percent *= 100.0f;

		GUI.Label(new Rect(10, 350, Screen.width/2, 40), "Difficulty Factor: X" + difficultyFactor, HighLightStyle);
        GUI.Label(new Rect(10, 400, Screen.width / 2, 40), "= Overall Points: " + (difficultyFactor * gs.points), HighLightStyle);
		GUI.Label(new Rect(10, 450, Screen.width/2, 40), "Percent: " + percent.ToString("F2"), HighLightStyle);

		GUI.EndScrollView();


		GUI.skin = GUISkins.instance().defaultSkin;

		// Repeat resets the stats, rewinds the song, keeps it paused and pushes a new preroll.
		// Each button returns after changing states, so nothing more of this screen is drawn in
		// that event.
		if(GUI.Button(new Rect(Screen.width - 380, 220,350,90), "Repeat")){
			gs.reset();
			
			URStateManager.instance().removeTop();
			//reset audio and start song
			AudioPlayer ap = GameObject.Find("URMain").GetComponent<AudioPlayer>();
			ap.Rewind();
			if(ap.IsPlaying())
				ap.Pause();	
			URStateManager.instance().pushState(gameObject.AddComponent<URStatePreRoll>());
			
			return;
		}

		if(GUI.Button(new Rect(Screen.width - 380, 320,350,90), "Select Song")){
			
			URStateManager.instance().BackToMainMenu();
			URStateManager.instance().pushState(gameObject.AddComponent<URStateFileSelection>());
			return;
		}

		if(GUI.Button(new Rect(Screen.width - 380, 420,350,90), "Main Menu")){
			URStateManager.instance().BackToMainMenu();
			
			return;
		}
	}
}
