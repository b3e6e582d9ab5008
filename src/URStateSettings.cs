/*
 * Pause-time settings screen. It shows a turning preview of the chosen car, a difficulty preset
 * grid, and buttons that open a resolution or a quality dialog. OnGUI lays out the page by moving
 * one local Rect down the screen as a cursor, and it draws a dialog window whenever that dialog's
 * flag is set. Each button sets its own flag and clears the other, so at most one dialog is open
 * at a time. Choices are written to URConfig, and finish resumes the state beneath and destroys
 * the preview car.
 */
using System.Threading;
using UnityEngine;

public class URStateSettings : URStateBasic {

	private bool showRestartWindow = false;
	private bool showResolutionDialog = false;
	private bool showQualityDialog = false;
	
	private GameObject carDemo;
	public Vector3 carDemoPosition = new Vector3(10, -2, 20);

	private int resolutionIndex;
	private string[] resolutions;
	private Vector2 resScroll = Vector2.zero;

	private int qualityIndex;
	/// <summary>
	/// The order matches the QualityLevel cases in QualityDialog, so an index picked in the grid is
	/// the index mapped there.
	/// </summary>
	private string[] qualities = new string[6] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

	// Window management
	private Texture2D backgroundTexture;
	private Texture2D popupBackgroundTexture;
	/// <summary>
	/// Holds the Rect returned by the last GUI.Window call. The dialog functions size their
	/// contents from this field, not from the local Rect of the same name in OnGUI.
	/// </summary>
	private Rect windowRect;


	public int yOffsetDifficulty = 90;
	public int yOffsetSkyboxSelection = 230;

	/// <summary>
	/// The order matches the cases of SetDifficultyPreset, and difficulty_index + 1 is the score
	/// factor shown on the stats screen.
	/// </summary>
	private string[] difficultyPresets = new string[4] {"Easy", "Medium", "Hard", "Insane"};

	public URStateSettings()
	{

	}

	void Start () {

		_name = "Pause";
		Screen.lockCursor = false;

		//load a demo car to show what it looks like
		loadCarDemo();

		resolutionIndex = URConfig.instance().resolution_index;
		// One "width*height" label per entry of Screen.resolutions, so a grid index is also the
		// index used with Screen.resolutions when the choice is applied.
		resolutions = new string[Screen.resolutions.Length];
		for(int i = 0; i < resolutions.Length; i++){
			resolutions[i] = "" + Screen.resolutions[i].width + "*" + Screen.resolutions[i].height;
		}

		qualityIndex = URConfig.instance().quality_level;

		backgroundTexture = Resources.Load("textures/GUI/menuscreen_blank") as Texture2D;
		popupBackgroundTexture = Resources.Load("textures/GUI/menuscreen_popup") as Texture2D;
		Debug.Log("popupTexture: " + popupBackgroundTexture) ;
	}
	
	private void loadCarDemo(){
		//instantiate car
		carDemo = (GameObject)Instantiate(Resources.Load("prefabs/" + Globals.Instance.getVehicleNames()[URConfig.instance().car_index]));
		carDemo.transform.position = carDemoPosition;
		VehicleMover vm = carDemo.GetComponent<VehicleMover>();
		// Disabled so the preview does not drive; Update only turns it and puts it back in place.
		vm.enabled = false;						
		
	}

	void Update(){
		
		if (this != URStateManager.instance().top())
			return;

		carDemo.transform.RotateAround(Vector3.up,0.05f);
		// The position is pinned after each turn so the car spins in place.
		carDemo.transform.position = carDemoPosition;
	}


	void OnGUI()
	{

		if (this != URStateManager.instance().top())
			return;
		
		// Pauses the main thread for 10 ms on each OnGUI call while this state is on top.
		Thread.Sleep(10);

		Rect windowRect = new Rect();
		windowRect.width = 0.8f * Screen.width;
		windowRect.height = 0.75f * Screen.height;
		windowRect.y = 0.2f * Screen.height;
		windowRect.x = Screen.width/2 - windowRect.width/2;

	    GUI.skin = GUISkins.instance().defaultSkin;
		
		// Draw active window
		if(showResolutionDialog) {
			// Assigns the field that the dialog functions read; window IDs 0 and 1 keep the two
			// dialogs apart.
			this.windowRect = GUI.Window(0, windowRect, ResolutionDialog, string.Empty);
		}
		if(showQualityDialog) {
			this.windowRect = GUI.Window(1, windowRect, QualityDialog, string.Empty);
		}		

		// Draw Background
		Rect backgroundPosition = new Rect();
		backgroundPosition.width = Screen.width;
		float aspectRatio = (float)backgroundTexture.width / backgroundTexture.height;
		// The height follows the texture's aspect ratio at full screen width, e.g. a 2:1 texture
		// on a 1920-wide screen is drawn 960 tall.
		backgroundPosition.height = backgroundPosition.width / aspectRatio;
		GUI.DrawTexture(backgroundPosition, backgroundTexture);

		//window position
		windowRect.y = 0.3f * Screen.height;
		windowRect.width = 0.3f * Screen.width;
		windowRect.height = 0.2f * Screen.height;
		windowRect.x = Screen.width/2 - windowRect.width/2 ;

		float EXTRA_SPACE = 0.02f * Screen.height;				



	    GUI.skin = GUISkins.instance().defaultSkin;
	    // A two-column grid over the four presets; the returned index goes straight back into the
	    // config.
	    URConfig.instance().difficulty_index = GUIWidgets.selectionGrid(windowRect, "Difficulty Presets", difficultyPresets, URConfig.instance().difficulty_index, 2);
	    // When a control changed, the preset is applied and the rest of the page is skipped for
	    // this event.
	    if (GUI.changed)
	    {
	        SetDifficultyPreset(URConfig.instance().difficulty_index);
	        return;
	    }

	    // From here the local Rect moves down the page, and each block sits below the previous one
	    // plus EXTRA_SPACE.
	    windowRect.y = windowRect.y + windowRect.height + EXTRA_SPACE + 20;

		windowRect.width = Screen.width - 20;
		windowRect.height = 0.1f * Screen.height;
		windowRect.x = 10;
		GUI.Box(windowRect, "Display Settings");

		float betweenButton = 0.02f*windowRect.width;
		// Two buttons, each one third of the screen wide; the first starts at one sixth, with a
		// gap of 2% of the box width between them.
		windowRect.x = Screen.width/6 - 2;
		windowRect.y = windowRect.y + windowRect.height + EXTRA_SPACE;
		windowRect.height = windowRect.height * 1.5f;
		windowRect.width = Screen.width/3;
		if(GUI.Button(windowRect, "Set Resolution")){
			showResolutionDialog = true;
			showQualityDialog = false;
		}

		windowRect.x = windowRect.x + betweenButton + windowRect.width;		

		if(GUI.Button(windowRect, "Set Quality Level")){
			showQualityDialog = true;
			showResolutionDialog = false;
		}


		windowRect.y = windowRect.y + windowRect.height + EXTRA_SPACE;
		windowRect.x = Screen.width/2 - windowRect.width/2;
		if(GUI.Button(windowRect, "BACK")){
			URStateManager.instance().removeTop();
		}
	}
	
	void RestartWindowFunction(int windowID_, Rect pos){

		if(GUI.Button(pos, "OK")){
			showRestartWindow = false;
		}
	}
	
	void ResolutionDialog (int windowID) {
		Rect pos = windowRect;
		pos.x = windowRect.width * 0.075f;
		pos.y = windowRect.height * 0.15f;
		pos.width = pos.width * 0.85f;

		// Three labels per row plus one extra row, e.g. 7 resolutions give 3 rows and 6 also give
		// 3.
		int numRows = 1 + resolutions.Length/3;
		float space = windowRect.height*0.1f;
		float space_h = windowRect.width*0.1f;
		int buttonHeight = (int)GUI.skin.button.CalcSize(new GUIContent(" ")).y;

		Rect scrollPane = pos;
		// The content is two button heights per row, while the visible area is half the window
		// height, so long lists scroll.
		pos.height = scrollPane.height = numRows * buttonHeight * 2;
		scrollPane.width = scrollPane.width*0.8f;

		GUIStyle style = GUISkins.instance().defaultSkin.GetStyle("NoBackgroundBox");
		Rect scrollRect = pos;
		scrollRect.height = 0.5f * windowRect.height;

		resScroll = GUI.BeginScrollView(scrollRect, resScroll, scrollPane, false, false);
		pos.height = numRows * buttonHeight*2;
		resolutionIndex =  GUIWidgets.selectionGrid(pos, string.Empty, resolutions, resolutionIndex, 3, style);
		GUI.EndScrollView();

		pos.width = windowRect.width*0.2f;
		pos.x = windowRect.width*0.25f;
		pos.y = pos.y + scrollRect.height + space;
		pos.height = windowRect.height*0.1f;
		if(GUI.Button(pos, "Accept")){
			URConfig.instance().resolution_index = resolutionIndex;
			// Applies the chosen size in full screen and stores the index in the config.
			Screen.SetResolution(Screen.resolutions[resolutionIndex].width, Screen.resolutions[resolutionIndex].height, true);
			showResolutionDialog = false;
		}

		pos.x = pos.x + pos.width + space_h;
		if(GUI.Button(pos, "Cancel")){
			// Cancel restores the last accepted index, so an unconfirmed pick is dropped.
			resolutionIndex = URConfig.instance().resolution_index;
			showResolutionDialog = false;
		}

		// Consumes input events inside the window so they do not also reach the page controls
		// drawn beneath it.
		if (Event.current.type != EventType.repaint && Event.current.type != EventType.Layout)
			Event.current.Use();
	}
	
	void QualityDialog (int windowID) {
		Rect pos = windowRect;
		pos.x = windowRect.width * 0.075f;
		pos.y = windowRect.height * 0.15f;
		pos.width = pos.width * 0.85f;
		// A fixed 120-pixel grid holding three rows of two.
		pos.height = 120;
		float space = windowRect.height*0.1f;
		float space_h = windowRect.width*0.1f;

		GUIStyle style = GUISkins.instance().defaultSkin.GetStyle("NoBackgroundBox");
		qualityIndex =  GUIWidgets.selectionGrid(pos, string.Empty, qualities, qualityIndex, 2, style);
		pos.y = pos.y+space+pos.height;
		pos.height = windowRect.height*0.1f;
		pos.width = windowRect.width*0.2f;
		pos.x = 0.25f*windowRect.width;
		if(GUI.Button(pos, "Accept")){
			URConfig.instance().quality_level = qualityIndex;
			// The cases follow the order of the qualities array; an index outside 0-5 falls back
			// to Good.
			switch(qualityIndex)
			{
			case 0:	QualitySettings.currentLevel = QualityLevel.Fastest;
				break;
			case 1:	QualitySettings.currentLevel = QualityLevel.Fast;
				break;
			case 2:	QualitySettings.currentLevel = QualityLevel.Simple;
				break;
			case 3:	QualitySettings.currentLevel = QualityLevel.Good;
				break;
			case 4:	QualitySettings.currentLevel = QualityLevel.Beautiful;
				break;
			case 5:	QualitySettings.currentLevel = QualityLevel.Fantastic;
				break;	
			default:QualitySettings.currentLevel = QualityLevel.Good;
				break;
			}

			showQualityDialog = false;
		}

		pos.x = pos.x + space_h + pos.width;
		if(GUI.Button(pos, "Cancel")){
			qualityIndex = URConfig.instance().quality_level;
			showQualityDialog = false;
		}

		// Keeps this dialog focused so it stays in front.
		GUI.FocusWindow(windowID);
	
		if (Event.current.type != EventType.repaint && Event.current.type != EventType.Layout)
			Event.current.Use();	

	}
	

	override public void finish()
	{
		URStateManager.instance().top().resume();

		// The preview car exists only while the settings screen is open.
		Destroy(carDemo);
		carDemo = null;
	}

    /// <summary>
    /// Overwrites the track and analyzer settings in URConfig with one of four fixed sets, in the
    /// order of difficultyPresets; any other value leaves the config unchanged.
    /// </summary>
    public void SetDifficultyPreset(int selected_)
    {

        switch (selected_)
        {
            case 0: //Easy
                URConfig.instance().analyzer_sensitivity = 0.45f;
                URConfig.instance().quad_length = 1.2f;
                URConfig.instance().curve = 80;
                URConfig.instance().slope = 50;
                URConfig.instance().concave = 4;
                URConfig.instance().quad_width = 1.8f;
                URConfig.instance().num_lanes = 3;
                
                break;

            case 1: //Medium
                URConfig.instance().analyzer_sensitivity = 0.5f;
                URConfig.instance().quad_length = 1.5f;
                URConfig.instance().curve = 120;
                URConfig.instance().slope = 75;
                URConfig.instance().concave = 4;
                URConfig.instance().quad_width = 2f;
                URConfig.instance().num_lanes = 4;
                
                break;

            case 2: //Hard
                URConfig.instance().analyzer_sensitivity = 0.5f;
                URConfig.instance().quad_length = 1.9f;
                URConfig.instance().curve = 180;
                URConfig.instance().slope = 90;
                URConfig.instance().concave = 4;
                URConfig.instance().quad_width = 2.5f;
                URConfig.instance().num_lanes = 6;
                
                break;

            case 3: //Insane
                URConfig.instance().analyzer_sensitivity = 0.6f;
                URConfig.instance().quad_length = 2.3f;
                URConfig.instance().curve = 220;
                URConfig.instance().slope = 110;
                URConfig.instance().concave = 4;
                URConfig.instance().quad_width = 3.5f;
                URConfig.instance().num_lanes = 6;
                
                break;

            default:
                break;
        }
    }
}
