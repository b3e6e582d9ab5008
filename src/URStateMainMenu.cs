using System;
using System.IO;
using UnityEngine;
using System.Threading;

public class URStateMainMenu : URStateBasic {
	private const int buttonWidth = 200;
	private const int buttonHeight = 60;

	public string audiofileName;
	public string serverAddress = string.Empty;
	public string filename = "vegans.ogg";
	public float threshold = 0.3f;

	// vertical Offsets for gui
	public int yOffsetAnalysisFile = 120;
	public int yOffsetAnalyzerSensitivity = 160;
	public int yOffsetGameMode = 160;
	// Define vars for drawing menu background image
	private Texture2D mainMenuBackgroundTexture;
	// main menu song
	private AudioSource mainSong;
	// Rectangle that menu background will be drawn inside
	private Rect backgroundPos;
	// Game mode names
	private string[] gameModeNames = {"Catch All", "Points", "Hold Speed"};

	void Start ()
	{
		_name = "MainMenu";
		Screen.lockCursor = false;

		// Get reference to main song
		this.mainSong = GameObject.Find("URMain").GetComponent<AudioSource>();

		// Initialize filename, path, etc
		if(AudioPlayer.Instance.IsWebMode)
		{
			// Query parameters are split on '?' and '&'. Index 0 is the part before the query and
			// is skipped.
			char[] parameterSeparators = {'?','&'};
			char[] valueSeparators = {'='};
			
			// Get level id from url
			string[] parameters = Application.srcValue.Split(parameterSeparators);
			
			for(int i=1; i<parameters.Length; i++)
			{
				string[] keyAndValue = parameters[i].Split(valueSeparators);

				// A parameter without '=' gives a one-element array and falls through the switch.
				// A "songfile" entry with no value would make keyAndValue[1] throw.
				switch(keyAndValue[0])
				{
					case "songfile" :
						// The songfile value is split into a directory and a file name. These
						// become URConfig.path and URConfig.file when Play is pressed.
						this.serverAddress = Path.GetDirectoryName(keyAndValue[1]);
						this.filename = Path.GetFileName(keyAndValue[1]);
					break;
				}
			}
		}
		// Setup background picture
		this.mainMenuBackgroundTexture = Resources.Load("textures/GUI/menuscreen") as Texture2D;
	}

	void Update()
	{
		if(this != URStateManager.instance().top()) return;

		// The cursor is unlocked every frame while the menu is on top, because the in-game and
		// intro states lock it.
		Screen.lockCursor = false;
	}

	void OnGUI()
	{
		// If this is not the top of the stack we don't do anything (e.g. we're not active)
		if(this != URStateManager.instance().top()) return;

		Thread.Sleep(10);

		GUI.skin = GUISkins.instance().defaultSmallSkin;

		if(AudioPlayer.Instance.IsWebMode)
			ShowWebPlayerMainMenu();
		else
			ShowStandaloneMainMenu();
	}

	private void ShowWebPlayerMainMenu()
	{
		//--------------------------------------------------------------
		// The Settings button
		//--------------------------------------------------------------
		if (GUI.Button(new Rect(Screen.width / 2 - buttonWidth/2, Screen.height/2-buttonHeight, buttonWidth, buttonHeight), "Settings")) {
			URStateManager.instance().pushState(this.gameObject.AddComponent<URStateSettings>());
		}
		//--------------------------------------------------------------
		// The play button
		//--------------------------------------------------------------
		if (GUI.Button(new Rect(Screen.width / 2 - buttonWidth/2, Screen.height/2, buttonWidth, buttonHeight), "Play")) {
			Debug.Log("Play!");
			// The web build always analyses from a file. It falls back to the player's test file
			// when the page address gave no songfile.
			AudioAnalyzer.Instance.useAnalysisFile	= true;
			if(this.serverAddress == string.Empty) {
				this.serverAddress = AudioPlayer.Instance.audioPath;
				this.filename = AudioPlayer.Instance.testFile;
			}
			URConfig.instance().path = this.serverAddress;
			URConfig.instance().file = this.filename;

			// The chosen path and file are saved before analysis starts.
			URConfig.instance().save();
			URStateManager.instance().pushState(this.gameObject.AddComponent<URStateAudioAnalysis>());
		}
	}

	private void ShowStandaloneMainMenu()
	{
		//--------------------------------------------------------------
		// Draw main menu background
		// Draw to full screen area with proper aspect ratio
		//--------------------------------------------------------------
		this.backgroundPos.width = Screen.width;
		float backgroundAspect = (float)this.mainMenuBackgroundTexture.width / this.mainMenuBackgroundTexture.height;
		this.backgroundPos.height = this.backgroundPos.width / backgroundAspect;
		GUI.DrawTexture(this.backgroundPos, mainMenuBackgroundTexture);

		//--------------------------------------------------------------
		// Define general area for elements
		// All extra elements are drawn to this area
		// The width is 2/5 of the screen, height is 1/5 (enough for two
		// option sliders)
		//--------------------------------------------------------------
		Rect area = new Rect(
			Screen.width / 2, 
			0.3f*Screen.height, 
			Screen.width*0.4f, 
			Screen.height*0.2f);

		// Move 1/20 of screen's width to the right to make sure there 
		// is a bit of space next to drive selector box
		area.x += 0.05f*Screen.width;
		// Game Mode selector
		int selectedItem = GUIWidgets.selectionGrid(area, "Select Game Mode", this.gameModeNames, URConfig.instance().getGameMode(), 2);
		switch(selectedItem){
			case 0: URConfig.instance().game_mode = URConfig.GameMode.catch_all; break;
			case 1: URConfig.instance().game_mode = URConfig.GameMode.points; break;
			case 2: URConfig.instance().game_mode = URConfig.GameMode.hold_speed; break;
			// Any index beyond the three names maps to Points.
			default: URConfig.instance().game_mode = URConfig.GameMode.points; break;
		}

		//--------------------------------------------------------------
		// Select Song button
		//--------------------------------------------------------------
		int padding = (int)(0.02f*Screen.height); // default ballances with % height
		area.y = area.y + area.height + padding;
		// The button height is 10% of the screen width, unlike the other buttons, which use 10% of
		// the height.
		area.height = 0.1f*Screen.width;

		if(GUI.Button(area, "Select Song")) {
			URStateManager.instance().pushState(this.gameObject.AddComponent<URStateFileSelection>());
		}
		//--------------------------------------------------------------
		// End Select song button
		//--------------------------------------------------------------

		//--------------------------------------------------------------
		// Settings button
		//--------------------------------------------------------------
		GUI.skin = GUISkins.instance().defaultSkin;
		
		area.y = area.y + area.height + padding;
		area.height = 0.1f*Screen.height;
		
		if (GUI.Button(area, "Settings")) {
			URStateManager.instance().pushState(this.gameObject.AddComponent<URStateSettings>());
		}
		//--------------------------------------------------------------
		// End Settings button
		//--------------------------------------------------------------

		//--------------------------------------------------------------
		// Quit button
		//--------------------------------------------------------------
		area.y = area.y + area.height + padding;
		if(GUI.Button(area, "QUIT")) {
			Debug.Log("Quit Game");
			URConfig.instance().save();
			Application.Quit();
		}
		//--------------------------------------------------------------
		// End Quit
		//--------------------------------------------------------------

		//--------------------------------------------------------------
		// Version information
		//--------------------------------------------------------------
		GUI.Label(new Rect(Screen.width - buttonHeight, Screen.height - 30, 55, 25), Globals.VERSION_STRING);
		//--------------------------------------------------------------
		// End Version information
		//--------------------------------------------------------------
	}
}
