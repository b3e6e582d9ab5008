using System.IO;
using System;
using UnityEngine;

/// <summary>
/// A singleton class that holds the configuration settings for the game.
/// </summary>
sealed class URConfig
{
    #region Constants

    /// <summary>
    /// The default amount to modulate the AudioAnalyzer.instance().power_scale_
    /// with the urAudioAnalyzer.sensitivity.
    /// </summary>
    public const float default_analyzer_sensitivity = 0.5f;

    /// <summary>
    /// The minimum AudioAnalyzer.instance().power_scale_ modulation.
    /// </summary>
    public const float min_analyzer_sensitivity = 0.0f;

    /// <summary>
    /// The maximum AudioAnalyzer.instance().power_scale_ modulation.
    /// </summary>
    public const float max_analyzer_sensitivity = 1.0f;


    /// <summary>
    /// The default volume for playing the game music.
    /// </summary>
    public const float default_song_volume = 0.95f;

    /// <summary>
    /// The minimum allowed volume for playing the game music.
    /// </summary>
    public const float min_song_volume = 0.0f;

    /// <summary>
    /// The maximum allowed volume for playing the game music.
    /// </summary>
    public const float max_song_volume = 1.0f;

    /// <summary>
    /// The default volume for playing the sound effects.
    /// </summary>
    public const float default_effect_volume = 0.55f;

    /// <summary>
    /// The minimum allowed volume for playing the sound effects.
    /// </summary>
    public const float min_effect_volume = 0.0f;

    /// <summary>
    /// The maximum allowed volume for playing the sound effects.
    /// </summary>
    public const float max_effect_volume = 1.0f;




    /// <summary>
    /// The default number of quads composing the horizontal cross-section
    /// of the track.
    /// </summary>
    public const int default_num_hquads = 12;

    /// <summary>
    /// The minimum allowed number of quads composing the horizontal cross-section
    /// of the track.
    /// </summary>
    public const int min_num_hquads = 2;

    /// <summary>
    /// The maximum allowed number of quads composing the horizontal cross-section
    /// of the track.
    /// </summary>
    public const int max_num_hquads = 64;




    /// <summary>
    /// The default width of each horizontal quad.
    /// </summary>
    public const float default_quad_width = 2.0f;

    /// <summary>
    /// The minimum allowed width of each horizontal quad.
    /// </summary>
    public const float min_quad_width = 0.1f;

    /// <summary>
    /// The maximum allowed width of each horizontal quad.
    /// </summary>
    public const float max_quad_width = 8.0f;




    /// <summary>
    /// The default length of each vertical quad.
    /// </summary>
    public const float default_quad_length = 1.5f;

    /// <summary>
    /// The minimum allowed length of each vertical quad.
    /// </summary>
    public const float min_quad_length = 0.5f;

    /// <summary>
    /// The maximum allowed length of each vertical quad.
    /// </summary>
    public const float max_quad_length = 3.0f;



    /// <summary>
    /// The default turning angle at each VQuad.
    /// </summary>
    public const float default_curve = 100f;

    /// <summary>
    /// The minimum allowed turning angle at each VQuad.
    /// </summary>
    public const float min_curve = 0f;

    /// <summary>
    /// The maximum allowed turning angle at each VQuad.
    /// </summary>
    public const float max_curve = 300f;

    /// <summary>
    /// The value to scale the player input with the angle of turning at each VQuad.
    /// </summary>
    public const float curve_scale = 100f;




    /// <summary>
    /// The default amount to slope the track at each VQuad.
    /// Slope is interpreted as an amount to pinch the vertices in the forward direction.
    /// </summary>
    public const float default_slope = 60f;

    /// <summary>
    /// The minimum amount to slope the track at each VQuad.
    /// Slope is interpreted as an amount to pinch the vertices in the forward direction.
    /// </summary>
    public const float min_slope = 0f;

    /// <summary>
    /// The maximum amount to slope the track at each VQuad.
    /// Slope is interpreted as an amount to pinch the vertices in the forward direction.
    /// </summary>
    public const float max_slope = 120f;

    /// <summary>
    /// The value to scale the player input with the slope of the VQuad.
    /// </summary>
    public const float slope_scale = 100f;




    /// <summary>
    /// The default amount of concave the track.
    /// </summary>
    public const float default_concave = 3f;

    /// <summary>
    /// The minimum allowed amount to concave the track.
    /// </summary>
    public const float min_concave = 0f;

    /// <summary>
    /// The maximum allowed amount to concave the track.
    /// </summary>
    public const float max_concave = 8f;




    /// <summary>
    /// The default number of samples to load in the AudioAnalyzer.
    /// </summary>
    public const int default_samples = 512;

    /// <summary>
    /// The minimum allowed number of samples to load in the AudioAnalyzer.
    /// </summary>
    public const int min_samples = 128;

    /// <summary>
    /// The maximum allowed number of samples to load in the AudioAnalyzer.
    /// </summary>
    public const int max_samples = 1024;




    /// <summary>
    /// The default number of lanes to display for the player.
    /// </summary>
    public const int default_num_lanes = 4;

    /// <summary>
    /// The minimum allowed number of lanes to display for the player.
    /// </summary>
    public const int min_num_lanes = 1;

    /// <summary>
    /// The maximum allowed number of lanes to display for the player.
    /// </summary>
    public const int max_num_lanes = 8;





    /// <summary>
    /// The index of the default skybox.
    /// </summary>
    public const int default_skybox_index = 0;




    /// <summary>
    /// The index of the default car.
    /// </summary>
    public const int default_car_index = 0;




    /// <summary>
    /// The index of the default difficulty.
    /// </summary>
    public const int default_difficulty_index = 1;




    /// <summary>
    /// The index of the default game mode.
    /// </summary>
    public const GameMode default_game_mode = GameMode.catch_all;




    /// <summary>
    /// The default song to load.
    /// </summary>
    public const string default_file = "";

    /// <summary>
    /// The default value for whether to allow the power sliding drift.
    /// </summary>
    public const bool default_drift = false;

    /// <summary>
    /// The default value for whether to allow cool block gravity.
    /// </summary>
    public const bool default_gravity = false;

    /// <summary>
    /// The default value for whether to allow easy mode block gravity.
    /// </summary>
    public const bool default_easy_blocks = true;

    /// <summary>
    /// The default value for whether to slide smoothly left and right.
    /// </summary>
    public const bool default_skate_control = false;

    /// <summary>
    /// The default value for whether the shadows should be turned on.
    /// </summary>
    public const bool default_shadows = true;

    /// <summary>
    /// The default value for whether the glow should be turned on.
    /// </summary>
    public const bool default_glow = true;

    /// <summary>
    /// The default quality level for rendering.
    /// </summary>
    public const int default_quality_level = 4;    

    /// <summary>
    /// The default sensitivity of the mouse input.
    /// </summary>
    public const float default_mouse_sensitivity = 8.0f;

    /// <summary>
    /// The minimum allowed sensitivity of the mouse input.
    /// </summary>
    public const float min_mouse_sensitivity = 0.0f;

    /// <summary>
    /// The maximum allowed sensitivity of the mouse input.
    /// </summary>
    public const float max_mouse_sensitivity = 16.0f;

    #endregion

    #region Fields    

    public float analyzer_sensitivity;   

    public float song_volume;

    public float effect_volume;


    public int num_hquads;

    public float quad_width;

    public float quad_length;


    public float curve;

    public float slope;

    public float concave;

    public int samples;

    public int num_lanes;

    public int skybox_index;

    public int car_index;

    public int difficulty_index;

    public GameMode game_mode;

    /// <summary>
    /// The full directory path for the most recently selected music.
    /// </summary>
    public string path;

    public string file;

    public bool drift;

    public bool gravity;

    public bool easy_blocks;

    public bool skate_control;

    public bool shadows;

    public bool glow;

    public int resolution_index;

    public int quality_level;

    public float mouse_sensitivity;
    #endregion

    #region Initializers    
    public string default_path = Application.platform == RuntimePlatform.WindowsPlayer ? "c:/" : "~/";    
    /// <summary>
    /// Only a default. It is used when no saved resolution index exists or the saved one is out of
    /// range.
    /// </summary>
    public int default_resolution_index = Screen.resolutions.Length-1; // last index seems to be the most friendly resolution    
    #endregion

    #region Constructors    
    /// <summary>
    /// Default constructor for a URConfig instance.
    /// </summary>
    URConfig()
    {
        load();
    }

    #endregion       

    #region Singleton
    private static URConfig _instance = null;
    private static object syncRoot = new object();
    #endregion

    #region Methods

    /// <summary>
    /// Returns an empty string when no file has been chosen. Web mode always uses '/' as the
    /// separator, whatever the platform separator is.
    /// </summary>
    public string GetFullSongPath()
    {
        if (!string.IsNullOrEmpty(file))
        {
            if (!AudioPlayer.Instance.IsWebMode)
            {
                return path + Path.DirectorySeparatorChar + file;
            }
            else
            {
                return path + "/" + file; // simple ending
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Loads the saved configuration and checks to make sure the values are
    /// valid.
    /// </summary>
    private void load()
    {
        if (!PlayerPrefs.HasKey("analyzer_sensitivity")) { analyzer_sensitivity = default_analyzer_sensitivity; }
        else
        {
            analyzer_sensitivity = PlayerPrefs.GetFloat("analyzer_sensitivity");
            analyzer_sensitivity = checkBoundsFloat(analyzer_sensitivity, min_analyzer_sensitivity, max_analyzer_sensitivity, default_analyzer_sensitivity);
        }

        if (!PlayerPrefs.HasKey("samples")) { samples = default_samples; }
        else
        {
            samples = PlayerPrefs.GetInt("samples");
            samples = checkBoundsInt(samples, min_samples, max_samples, default_samples);
        }

        if (!PlayerPrefs.HasKey("num_lanes")) { num_lanes = default_num_lanes; }
        else
        {
            num_lanes = PlayerPrefs.GetInt("num_lanes");
            num_lanes = checkBoundsInt(num_lanes, min_num_lanes, max_num_lanes, default_num_lanes);
        }

        if (!PlayerPrefs.HasKey("skybox_index")) { skybox_index = default_skybox_index; }
        else
        {
            skybox_index = PlayerPrefs.GetInt("skybox_index");
            // Only an upper bound is checked here, so a negative stored index is kept.
            if (skybox_index >= 2) { skybox_index = default_skybox_index; } // hardcode of number of skyboxes
        }

        if (!PlayerPrefs.HasKey("car_index")) { car_index = default_car_index; }
        else
        {
            car_index = PlayerPrefs.GetInt("car_index");
            if (car_index >= 1) { car_index = default_car_index; } // hardcode of number of cars
        }

        if (!PlayerPrefs.HasKey("resolution_index")) resolution_index = default_resolution_index;
        else
        {
            resolution_index = PlayerPrefs.GetInt("resolution_index");
            if (resolution_index >= Screen.resolutions.Length)
                resolution_index = default_resolution_index;
        }

        // The quality level is loaded without any range check.
        if (!PlayerPrefs.HasKey("quality_level")) quality_level = default_quality_level;
        else quality_level = PlayerPrefs.GetInt("quality_level");

        if (!PlayerPrefs.HasKey("difficulty_index")) { difficulty_index = default_difficulty_index; }
        else
        {
            difficulty_index = PlayerPrefs.GetInt("difficulty_index");
            if (difficulty_index >= 4) { difficulty_index = default_difficulty_index; } // hardcode of number of difficulties
        }

        if (!PlayerPrefs.HasKey("num_hquads")) {
            num_hquads = default_num_hquads; }
        else {
            num_hquads = PlayerPrefs.GetInt("num_hquads");
            num_hquads = checkBoundsInt(num_hquads, min_num_hquads, max_num_hquads, default_num_hquads); }

        if (!PlayerPrefs.HasKey("song_volume")) {
            song_volume = default_song_volume; }
        else {
            song_volume = PlayerPrefs.GetFloat("song_volume");
            song_volume = checkBoundsFloat(song_volume, min_song_volume, max_song_volume, default_song_volume); }

        if (!PlayerPrefs.HasKey("effect_volume")) {
            effect_volume = default_effect_volume; }
        else {
            effect_volume = PlayerPrefs.GetFloat("effect_volume");
            effect_volume = checkBoundsFloat(effect_volume, min_effect_volume, max_effect_volume, default_effect_volume); }

        if (!PlayerPrefs.HasKey("quad_width")) {
            quad_width = default_quad_width; }
        else {
            quad_width = PlayerPrefs.GetFloat("quad_width");
            quad_width = checkBoundsFloat(quad_width, min_quad_width, max_quad_width, default_quad_width); }

        if (!PlayerPrefs.HasKey("quad_length")) {
            quad_length = default_quad_length; }
        else {
            quad_length = PlayerPrefs.GetFloat("quad_length");
            quad_length = checkBoundsFloat(quad_length, min_quad_length, max_quad_length, default_quad_length); }

        if (!PlayerPrefs.HasKey("curve")) {
            curve = default_curve; }
        else {
            curve = PlayerPrefs.GetFloat("curve");
            curve = checkBoundsFloat(curve, min_curve, max_curve, default_curve); }
        
        if (!PlayerPrefs.HasKey("slope")) {
            slope = default_slope; }
        else {
            slope = PlayerPrefs.GetFloat("slope");
            slope = checkBoundsFloat(slope, min_slope, max_slope, default_slope); }

        if (!PlayerPrefs.HasKey("concave")) {
            concave = default_concave; }
        else {
            concave = PlayerPrefs.GetFloat("concave");
            concave = checkBoundsFloat(concave, min_concave, max_concave, default_concave); }

        if (!PlayerPrefs.HasKey("mouse_sensitivity")) {
            mouse_sensitivity = default_mouse_sensitivity; }
        else {
            mouse_sensitivity = PlayerPrefs.GetFloat("mouse_sensitivity");
            mouse_sensitivity = checkBoundsFloat(mouse_sensitivity, min_mouse_sensitivity, max_mouse_sensitivity, default_mouse_sensitivity); }

        if (!PlayerPrefs.HasKey("game_mode")) {
            // A missing or unknown mode name loads as default_game_mode.
            game_mode = default_game_mode; }
        else {
            switch (PlayerPrefs.GetString("game_mode")) {
                case "Catch All":
                    game_mode = GameMode.catch_all;
                break;
                case "Points":
                    game_mode = GameMode.points;
                break;
                case "Hold Speed":
                    game_mode = GameMode.hold_speed;
                break;
                default:
                    game_mode = default_game_mode;
                break;
            } 
        }

        if (!PlayerPrefs.HasKey("path")) {
            path = string.Empty; }
        else {
            path = PlayerPrefs.GetString("path"); }
        
        if (!PlayerPrefs.HasKey("drift")) {
            drift = default_drift; }
        else {
            drift = IntToBool(PlayerPrefs.GetInt("drift")); }

        if (!PlayerPrefs.HasKey("shadows")) {
            shadows = default_shadows; }
        else {
            shadows = IntToBool(PlayerPrefs.GetInt("shadows")); }

        if (!PlayerPrefs.HasKey("glow")) {
            glow = default_glow; }
        else {
            glow = IntToBool(PlayerPrefs.GetInt("glow")); }

        if (!PlayerPrefs.HasKey("gravity")) {
            gravity = default_gravity; }
        else {
            gravity = IntToBool(PlayerPrefs.GetInt("gravity")); }
        
        if (!PlayerPrefs.HasKey("easy_blocks")) {
            easy_blocks = default_easy_blocks; }
        else {
            easy_blocks = IntToBool(PlayerPrefs.GetInt("easy_blocks")); }
        
        if (!PlayerPrefs.HasKey("skate_control")) {
            skate_control = default_skate_control; }
        else {
            skate_control = IntToBool(PlayerPrefs.GetInt("skate_control")); }

        // Writes the defaults and corrections back so the stored values end up in range.
        save(); //save anyway in case of fall through assignment
    }


    /// <summary>
    /// Checks to ensure the value is within specified bounds.
    /// </summary>
    /// <param name="val_">The value to check the bounds of.</param>
    /// <param name="min_">The minimum allowed value.</param>
    /// <param name="max_">The maximum allowed value.</param>
    /// <param name="default_">The default value to return,
    /// should the value be not within bounds.</param>
    /// <returns>The val_ if it is within the bounds (inclusive)
    /// of the min_ and the max_. It will return the default_ value if the val_
    /// is not within the bounds of the min_ and the max_.</returns>
    private float checkBoundsFloat(float val_, float min_, float max_, float default_)
    {
        // Both bounds are inclusive. A NaN fails both comparisons and so is returned unchanged.
        if (val_ < min_ || val_ > max_) { return default_; }
        return val_;
    }


    /// <summary>
    /// Checks to ensure the value is within specified bounds.
    /// </summary>
    /// <param name="val_">The value to check the bounds of.</param>
    /// <param name="min_">The minimum allowed value.</param>
    /// <param name="max_">The maximum allowed value.</param>
    /// <param name="default_">The default value to return,
    /// should the value be not within bounds.</param>
    /// <returns>The val_ if it is within the bounds (inclusive)
    /// of the min_ and the max_. It will return the default_ value if the val_
    /// is not within the bounds of the min_ and the max_.</returns>
    private int checkBoundsInt(int val_, int min_, int max_, int default_)
    {
        if (val_ < min_ || val_ > max_) { return default_; }
        return val_;
    }

    /// <summary>
    /// Returns the singleton instance of the URConfig.
    /// </summary>
    /// <returns>The singleton instance of the URConfig.</returns>
    public static URConfig instance()
    {
        if (_instance == null)
        {
            // Lock so that the null check and the assignment run atomically.
            // Without this lock the constructor could be executed twice.
            lock (syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new URConfig();
                }
            }
        }

        return _instance;
    }

    /// <summary>
    /// Converts a String to an integer.
    /// </summary>
    /// <param name="str_">The string to convert.</param>
    /// <returns>The integer equivalent of the str_.</returns>
    public static int StringToInt(String str_) { return Convert.ToInt32(str_); }

    /// <summary>
    /// Converts a String to a float.
    /// </summary>
    /// <param name="str_">The string to convert.</param>
    /// <returns>The float equivalent of the str_.</returns>
    public static float StringToFloat(String str_) { return (float)Convert.ToDouble(str_); }

    /// <summary>
    /// Converts a String to a boolean.
    /// </summary>
    /// <param name="str_">The string to convert.</param>
    /// <returns>The bool equivalent of the str_.</returns>
    public static bool StringToBool(String str_) { return Convert.ToBoolean(str_); }
    
    /// <summary>
    /// Converts an integer to a boolean.
    /// 0 -> false
    /// everything else -> true
    /// </summary>
    /// <param name="i_">The integer to convert.</param>
    /// <returns>The bool value associated with the i_.</returns>
    public bool IntToBool(int i_) { if (i_ == 0) return false; else return true;}

    /// <summary>
    /// Converts a boolean to an integer.
    /// true -> 1
    /// false -> 0
    /// </summary>
    /// <param name="b_">The bool to be converted.</param>
    /// <returns>The integer value associated with the b_.</returns>
    public int BoolToInt(bool b_) { if (b_) return 1; else return 0; }

    /// <summary>
    /// Returns the string equivalent of the current game mode.
    /// </summary>
    /// <returns>The string equivalent of the current game mode.</returns>
    public string getGameModeName()
    {
        switch (game_mode)
        {
            case GameMode.catch_all:
                return "Catch All";
            case GameMode.points:
                return "Points";
            case GameMode.hold_speed:
                return "Hold Speed";
        }

        return "Points";
    }

    /// <summary>
    /// Returns the integer equivalent of the current game mode.
    /// </summary>
    /// <returns>The integer equivalent of the current game mode.</returns>
    public int getGameMode()
    {
        switch (game_mode)
        {
            case GameMode.catch_all:
                return 0;
            case GameMode.points:
                return 1;
            case GameMode.hold_speed:
                return 2;
        }

        return 1;
    }

    /// <summary>
    /// Saves the current configuration.
    /// </summary>
    public void save()
    {
        PlayerPrefs.SetFloat("analyzer_sensitivity", analyzer_sensitivity);
        PlayerPrefs.SetInt("samples", samples);
        PlayerPrefs.SetFloat("song_volume", song_volume);
        PlayerPrefs.SetFloat("effect_volume", effect_volume);
        PlayerPrefs.SetInt("num_hquads", num_hquads);
        PlayerPrefs.SetFloat("quad_width", quad_width);
        PlayerPrefs.SetFloat("quad_length", quad_length);
        PlayerPrefs.SetFloat("curve", curve);
        PlayerPrefs.SetFloat("slope", slope);
        PlayerPrefs.SetFloat("concave", concave);
        PlayerPrefs.SetInt("num_lanes", num_lanes);
        PlayerPrefs.SetInt("skybox_index", skybox_index);
        PlayerPrefs.SetInt("car_index", car_index);
        PlayerPrefs.SetInt("difficulty_index", difficulty_index);        

        String game_mode_tmp = string.Empty;
        switch (game_mode)
        {
            case GameMode.catch_all: game_mode_tmp = "Catch All"; break;
            case GameMode.points: game_mode_tmp = "Points"; break;
            case GameMode.hold_speed: game_mode_tmp = "Hold Speed"; break;
            // Not reachable with the current enum values. Any other value would be stored as
            // "Catch All".
            default: game_mode_tmp = "Catch All"; break;
        }
        PlayerPrefs.SetString("game_mode", game_mode_tmp);            
        
        PlayerPrefs.SetInt("drift", BoolToInt(drift));
        PlayerPrefs.SetInt("gravity", BoolToInt(gravity));
        PlayerPrefs.SetInt("easy_blocks", BoolToInt(easy_blocks));
        PlayerPrefs.SetInt("skate_control", BoolToInt(skate_control));

        PlayerPrefs.SetInt("quality_level", quality_level);
        PlayerPrefs.SetInt("resolution_index", resolution_index);
        PlayerPrefs.SetInt("shadows", BoolToInt(shadows));
        PlayerPrefs.SetInt("glow", BoolToInt(glow));
        PlayerPrefs.SetString("path", path);

        PlayerPrefs.SetFloat("mouse_sensitivity", mouse_sensitivity);
    }

    #endregion


    #region Enums
    /// <summary>
    /// Enum for the various game modes available.
    /// </summary>
    public enum GameMode
    {
        /// <summary>
        /// The numeric values differ from getGameMode(): points is 0 here but getGameMode returns 1
        /// for it.
        /// </summary>
        points = 0,
        catch_all = 1,
        hold_speed = 2
    };

    #endregion

}
