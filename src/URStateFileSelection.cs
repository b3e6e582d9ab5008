/*
 * Shows a folder browser with a drive grid, a folder list, a list of audio files, an UP button and
 * a path label, and lets the player pick a song. The current folder lives in
 * URConfig.instance().path. Each navigation step writes a new path there and calls changeDir,
 * which rebuilds the arrays the GUI draws from. OnGUI returns right after any navigation, so
 * nothing more is drawn in that pass. Typed letters build a prefix that scrolls the folder list to
 * the first match and expires three seconds after the last key. PLAY! stores the chosen file name
 * in URConfig and pushes the audio analysis state.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

public class URStateFileSelection : URStateBasic {
	private const string UP = "..";
	/// <summary>
	/// Files of the current folder that match allowedFiles, in pattern order: every .mp3 first,
	/// then .ogg, and so on. Its indices line up with _fileNames and selectedFile.
	/// </summary>
	private List<FileInfo> _files = new List<FileInfo>();
	/// <summary>
	/// Seconds without a key press before the typed folder prefix is cleared.
	/// </summary>
	private const float keyboardTimeout = 3.0f;
	private Vector2 fileScroll = Vector2.zero, dirScroll = Vector2.zero, pathScroll = Vector2.zero;
	/// <summary>
	/// _dirNames and _fileNames run parallel to _dirs and _files and are what the selection grids
	/// display. _drives holds the logical drives without A: and B:.
	/// </summary>
	string[] _drives, _dirNames, _fileNames;
	DirectoryInfo[] _dirs;
	string drive, file;
	/// <summary>
	/// selectedDir and selectedFile are -1 while nothing is selected, and changeDir resets both.
	/// </summary>
	int selectedDrive, selectedDir, selectedFile;
	DirectoryInfo di;
	int numDirs, numFiles;
	/// <summary>
	/// The lowercased prefix typed so far. It is used to find a folder and is also drawn above the
	/// folder list.
	/// </summary>
	string keyBuffer;
	float keyboardTimer = 0;
	/// <summary>
	/// Search patterns passed one at a time to DirectoryInfo.GetFiles.
	/// </summary>
	readonly string[] allowedFiles = {"*.mp3", "*.ogg", "*.wav", "*.flac"};
	private Texture2D backgroundTexture;

	// Use this for initialization
	void Start () {
		_name = "FileSelection";
		this.keyBuffer = string.Empty;

		Screen.lockCursor = false;

		// Drive roots such as C:\ come from the OS, and A: and B: are dropped before the grid is
		// built.
		_drives = System.Environment.GetLogicalDrives();
		_drives = removeFloppyDrives(_drives);
		// changeDir has to run before getSelectedDrive, because it may replace a path that cannot
		// be opened with the user's music folder.
		changeDir();
		selectedDrive = getSelectedDrive(URConfig.instance().path);
		backgroundTexture = Resources.Load("textures/GUI/menuscreen_blank") as Texture2D;
	}

	void Update() {
		if(this != URStateManager.instance().top()) return;
	}

	/// <summary>
	/// Copies the array into an ArrayList, removes the exact strings A:\ and B:\ if present, and
	/// copies the rest back in order. For example, {A:\, C:\, D:\} gives {C:\, D:\}.
	/// </summary>
	string[] removeFloppyDrives(string[] input) {
		System.Collections.ArrayList lst = new System.Collections.ArrayList(input);

		if(lst.Contains("A:\\")) lst.Remove("A:\\");
		if(lst.Contains("B:\\")) lst.Remove("B:\\");

		string[] ret = new string[lst.Count];
		for(int i=0; i<ret.Length; i++) {
			ret[i] = (string)lst[i];
		}
		return ret;
	}

	/// <summary>
	/// Rebuilds every list for the folder in URConfig.instance().path. Scroll, selection, chosen
	/// file and typed prefix are cleared first, so no index from the old folder survives.
	/// </summary>
	void changeDir() {
		this.ResetKeyboardBuffer();

		dirScroll = Vector2.zero;
		fileScroll = Vector2.zero;
		selectedDir = -1;
		selectedFile = -1;
		file = string.Empty;
		this._files = new List<FileInfo>();
		// If the path cannot even be wrapped in a DirectoryInfo, the config path falls back to the
		// user's music folder, so later code always sees a usable path.
		try {
			di = new DirectoryInfo(URConfig.instance().path);
		}
		catch(Exception) { // For example: "no permission"
			URConfig.instance().path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);
			di = new DirectoryInfo(URConfig.instance().path);
		}
		numDirs=0;
		numFiles=0;
		// For a folder that does not exist, numDirs and numFiles stay 0 and the grids are skipped,
		// while _dirs and the name arrays keep their previous contents.
		if(di!=null && di.Exists) {
			_dirs = di.GetDirectories();
			
			// sort the directories alphabetically
			System.Array.Sort(this._dirs, delegate(DirectoryInfo d1, DirectoryInfo d2) { return string.Compare(d1.Name, d2.Name); });

			// Files are gathered pattern by pattern and never sorted, so the list is grouped by
			// extension.
			foreach(string f in this.allowedFiles) {
				this._files.AddRange(di.GetFiles(f)); // add all the files of the allowed types
			}
			numDirs = this._dirs.Length;
			numFiles = this._files.Count;

			_dirNames = new string[numDirs];
			for(int i=0; i<numDirs; i++) {
				_dirNames[i] = _dirs[i].Name;
			}

			_fileNames = new string[numFiles];
			for(int i=0; i<numFiles; i++) {
				_fileNames[i] = _files[i].Name;
			}
		}
	}

	/// <summary>
	/// Compares only the first character of the path with the first character of each drive name.
	/// For example, D:\Music maps to the index of D:\, and a path with no match gives 0.
	/// </summary>
	int getSelectedDrive(string path_) {
		char drive = path_[0];
		for(int i=0; i<_drives.Length; i++) {
			if(_drives[i][0] == drive)
				return i;
		}
		return 0;
	}

	void ResetKeyboardBuffer() {
		this.keyBuffer = string.Empty;
		this.keyboardTimer = 0;
	}

	/// <summary>
	/// Compares the lowercase prefix with the lowercased start of each folder name and scrolls to
	/// the first hit in the sorted list. Names shorter than the prefix are skipped, and if nothing
	/// matches the scroll position is left as it is.
	/// </summary>
	void FindFolderBeginningWith(string str_) {
		for(int i=0; i<numDirs; i++) {
			string str = _dirNames[i];
			if(str.Length >= str_.Length && str.Substring(0, str_.Length).ToLower() == str_) {
				// This is the only safe place to do this one without causing problems
				GUI.skin = GUISkins.instance().defaultSmallSkin;
				
				// The scroll offset matches the row height of the folder grid, which is the
				// small skin's button height (in whole pixels, as OnGUI takes it) times 1.2.
				float dirHeight = (int)GUI.skin.button.CalcSize(new GUIContent("Wy?g")).y;
				// For example, a match at index 10 with a 20 px row scrolls to 10 * 20 * 1.2 = 240
				// px.
				this.dirScroll.y = i*dirHeight*1.2f;
				break;
			}
		}
	}

	/// <summary>
	/// Each key restarts the three second timer and extends the prefix. For example, typing m then
	/// u searches for folders starting with "mu".
	/// </summary>
	void KeyboardInput(string input_) {
		this.keyboardTimer = 0;
		this.keyBuffer += input_.ToLower();
		this.FindFolderBeginningWith(this.keyBuffer);
	}

	void OnGUI() {
		if(this != URStateManager.instance().top()) return;

		Thread.Sleep(10);

		// The 3 second reset timer runs only while there is something in the buffer, and once a
		// frame (on its repaint event), so the typed prefix expires 3 s after the last key press.
		if(keyBuffer != string.Empty && Event.current.type == EventType.Repaint) {
			keyboardTimer += Time.deltaTime;
		}
		if(keyboardTimer >= keyboardTimeout) {
			this.ResetKeyboardBuffer();
		}
		// Backspace, Delete, Enter
		if (Input.GetKeyUp(KeyCode.Backspace) || Input.GetKeyUp(KeyCode.Delete) || Input.GetKeyUp(KeyCode.Return)) {
			this.ResetKeyboardBuffer();
		}
		// Check for keyboard input
		if(Input.anyKeyDown && Event.current.isKey && Event.current.keyCode != KeyCode.None) {
			// KeyCode names are a single character only for letter keys such as A. Digits come out
			// as names like Alpha1 and are ignored by the length check.
			string str = Event.current.keyCode.ToString();
			if(str.Length == 1) // Avoid special keys
				this.KeyboardInput(str);
		}
		
		// Both gaps scale with screen width, for example 20 px on a 1000 px wide screen.
		float columnGap = 0.02f*Screen.width;
		float rowGap = 0.02f*Screen.width;
		Rect area;

		//--------------------------------------------------------------
		// Draw main menu background
		// Draw to full screen area with proper aspect ratio
		//--------------------------------------------------------------
		area = new Rect();

		area.width = Screen.width;
		float backgroundAspect = (float)this.backgroundTexture.width / this.backgroundTexture.height;
		area.height = area.width / backgroundAspect;
		GUI.DrawTexture(area, backgroundTexture);

		//--------------------------------------------------------------
		// Start first 2 columns (Drive selecotr and back button)
		//--------------------------------------------------------------
		area.x = 0.06f*Screen.width;
		area.y = 0.3f*Screen.height;
		area.width = 0.1f*Screen.height;
		area.height = 0.1f*Screen.height;
		
		GUI.skin = GUISkins.instance().defaultMediumSkin;
		
		// padding is one medium button's height and sets the row height of the drive grid.
		int padding = (int)GUI.skin.button.CalcSize(new GUIContent("P:")).y;
		int driveWidth = (int)GUI.skin.button.CalcSize(new GUIContent(@"H:\")).x;
		area.width = driveWidth*3;
		// The drive grid has two columns, so its rows are half the drive count rounded up, each
		// 2*padding tall. For example, 5 drives with a 30 px button give 3*60 = 180 px, plus
		// another 2*padding from height_b.
		int height_a = this._drives.Length % 2 == 0 ? 
				(this._drives.Length)/2 * padding * 2 : 
				(this._drives.Length/2+1) * padding * 2;
		int height_b = 2*padding;
		area.height = height_a + height_b;
		
		// With a single drive the grid is not drawn, and selectedDrive keeps the value Start gave
		// it.
		if(_drives.Length > 1) {
			this.selectedDrive = GUIWidgets.selectionGrid(area, "Drive", _drives, selectedDrive, 2);
		}		
		// A new drive choice makes that drive's root the current folder, and the pass ends there.
		if(GUI.changed)  {
			drive = this._drives[selectedDrive];
			URConfig.instance().path = drive;
			file = string.Empty;
			
			changeDir();
			return;
		}
		//------------------------------------------------------------
		// End Drive Selector
		//------------------------------------------------------------
		
		//------------------------------------------------------------
		// Begin drop down menu, for song directories
		//------------------------------------------------------------
		GUI.skin = GUISkins.instance().defaultMediumSkin;
		
		// The Folders and Files boxes are each 40% of the screen wide and half its height.
		int dirWidth = (int)(0.4f*Screen.width);
		int dirHeight = (int)(0.5f*Screen.height);
		area.x = area.x+area.width + columnGap;
		area.width = dirWidth;
		area.height = dirHeight;
		
		GUI.Box(area, "Folders");
		
		GUI.skin = GUISkins.instance().defaultSmallSkin;
		
		// The color is set on the font's material, so it applies to every later text using that
		// font. It is green only for the prefix label and is set back to grey right after.
		GUI.skin.font.material.color = new Color(0.0f, 0.5f, 0.0f);
		
		// padding now becomes one small button's height, which is the row unit for both lists.
		// FindFolderBeginningWith measures the same string, so its scroll offsets line up with
		// these rows.
		padding = (int)GUI.skin.button.CalcSize(new GUIContent("Wy?g")).y;
		
		GUI.Label(new Rect(area.x, area.y, area.width/3.0f, padding), this.keyBuffer);
		
		GUI.skin.font.material.color = new Color(0.7f, 0.7f, 0.7f);
		
		
		// The list starts one row lower to leave room for the prefix label.
		area.height -= padding;
		area.y += padding;
		
		Rect windowArea = area;
		// The scroll content gets 1.2 rows per entry, for example 15 folders with 20 px rows give
		// 360 px, and the one-column grid spreads its rows over that height.
		windowArea.height = numDirs * padding * 1.2f;
		dirScroll = GUI.BeginScrollView(area, dirScroll, windowArea);
		
		if(numDirs>0) {
			selectedDir = GUI.SelectionGrid(windowArea, selectedDir, _dirNames, 1);
		}
		GUI.EndScrollView();

		if(numDirs>0) {
			// A selected folder is entered at once. changeDir sets selectedDir back to -1, so the
			// next pass starts with nothing selected.
			if(selectedDir != -1) {
				URConfig.instance().path = this._dirs[selectedDir].FullName;
				
				changeDir();
				return;
			}
		}
		
		//------------------------------------------------------------
		// End Dir selector
		//------------------------------------------------------------

		//------------------------------------------------------------
		// Begin File Selector
		//------------------------------------------------------------
		GUI.skin = GUISkins.instance().defaultMediumSkin;
		
		// Undoes the prefix offset, so the Files box has the same top and height as the Folders
		// box, one column to the right.
		area.y -= padding;
		area.height += padding;
		area.x += area.width + columnGap;
		
		GUI.Box(area, "Files");
		
		GUI.skin = GUISkins.instance().defaultSmallSkin;
		
		area.height -= padding;
		area.y += padding;
		
		windowArea = area;
		windowArea.height = padding * numFiles * 1.2f;
		fileScroll = GUI.BeginScrollView(area, fileScroll, windowArea);
		
		if(numFiles>0) {
			selectedFile = GUI.SelectionGrid(windowArea, selectedFile, _fileNames, 1);
		}
		GUI.EndScrollView();

		if(numFiles>0) {
			// Clicking a file only records its name. Playback waits for PLAY!.
			if(GUI.changed) {
				if(selectedFile != -1) {
					Debug.Log("Clicked filename: "+this._files[selectedFile].Name);
					file = this._files[selectedFile].Name;
					return;
				}
			}
		}
		//------------------------------------------------------------
		// End file selector
		//------------------------------------------------------------


		//------------------------------------------------------------
		// Begin up button
		//------------------------------------------------------------
		padding = (int) GUI.skin.label.CalcSize(new GUIContent("WHAT?")).y;
		// Moves back to the folder column. The square button is two label rows tall, and its
		// bottom edge sits at about the top of the Folders box.
		area.x -= columnGap + area.width;
		area.height = 2 * padding;
		area.width = area.height;
		area.y -= area.height+padding;

		// Parent is null at a drive root, so the button is hidden there. Because of the
		// short-circuit, GUI.Button is not called in that case.
		if(di!=null && di.Parent!=null && GUI.Button(area, "UP")) {
			URConfig.instance().path = this.di.Parent.FullName;
			changeDir();
			return;
		}
		
		//------------------------------------------------------------
		// End up button
		//------------------------------------------------------------

		//------------------------------------------------------------
		// Label showing current selected path
		//------------------------------------------------------------
		GUIContent lblContent = new GUIContent(URConfig.instance().path+Path.DirectorySeparatorChar+file);

		// The path label follows the UP button on the same row and shows the folder plus the
		// chosen file name, which is empty until a file is clicked.
		area.x += area.width + columnGap;
		area.width = 0.8f*Screen.width - area.width;

		GUI.Label(area, lblContent);

		//------------------------------------------------------------

		GUI.skin = GUISkins.instance().defaultSkin;
		
		//------------------------------------------------------------
		// back to main menu button
		//------------------------------------------------------------
		area.x = 0.14f*Screen.width;
		// From the label row's top, adding its height and dirHeight reaches the lower edge of the
		// boxes, so BACK and PLAY! sit one rowGap below the lists.
		area.y += area.height + dirHeight + rowGap;
		area.width = dirWidth;
		
		if(GUI.Button(area, "BACK")) {
			// removeTop runs this state's finish and destroys it, which uncovers the state
			// underneath.
			URStateManager.instance().removeTop();
		}
		//------------------------------------------------------------
		
		//------------------------------------------------------------
		// only enable Play if we have a song selected
		//------------------------------------------------------------
		area.x += area.width + columnGap;
		// PLAY! appears only after a file has been clicked in the current folder, because
		// changeDir clears file.
		if(file != string.Empty) {
			GUI.skin = GUISkins.instance().defaultSkin;
			
			if(GUI.Button(area, "PLAY!")) {
				// Only the name is stored; the folder is already in URConfig.path.
				URConfig.instance().file = this.file;

				Debug.Log("Selected filename: "+this.file);
				URStateManager.instance().pushState(this.gameObject.AddComponent<URStateAudioAnalysis>());
			}
		}

		//------------------------------------------------------------
	}
}
