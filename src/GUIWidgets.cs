/*
 * Draws immediate-mode Unity GUI widgets and returns each control's new value, so callers must
 * call them from OnGUI every frame and pass the returned value back in as the current value next
 * time. The textures are loaded once, when the class is first used, and every call shares them.
 * Most widgets assign GUI.skin, and that skin stays set for whatever the caller draws afterwards.
 * ProgressBarCrop, SongProgressBar and MultiProgressBar show partial fill by clipping a full-size
 * foreground texture inside a GUI group whose width is the filled fraction, so the texture is cut
 * off rather than squashed.
 */
using UnityEngine;

public class GUIWidgets
{

	/// <summary>
	/// Resources.Load fills these from paths under a Resources folder. The direct cast and the as
	/// cast behave differently only when the asset is not a Texture2D: the direct cast throws and
	/// the as cast gives null.
	/// </summary>
	private static Texture2D progressBackground	= (Texture2D)Resources.Load("textures/rounded_rect_outer");
    private static Texture2D progressForeground	= (Texture2D)Resources.Load("textures/rounded_rect_inner");
    private static Texture2D pBack	= (Texture2D)Resources.Load("textures/GUI/loader_off");
    private static Texture2D pFore	= (Texture2D)Resources.Load("textures/GUI/loader_on");
    private static Texture2D songProgressBack = Resources.Load("textures/GUI/progress_off") as Texture2D;
    private static Texture2D songProgressGreen = Resources.Load("textures/GUI/progress_green") as Texture2D;
    private static Texture2D songProgressBlue = Resources.Load("textures/GUI/progress_blue") as Texture2D;
    private static Texture2D multiProgressBack = Resources.Load("textures/GUI/reserve_off") as Texture2D;
    private static Texture2D multiProgressFront = Resources.Load("textures/GUI/reserve_blue_steps") as Texture2D;
	
	/// <summary>
	/// Fixed frame size for the int-positioned sliders and FramedToggle. Their 230-wide slider or
	/// toggle sits 10 px in from the left edge.
	/// </summary>
	public const int sliderWidth = 250;
	public const int sliderHeight = 80;

	/// <summary>
	/// Frame size for both centred progress bars. Because x and y are the centre, the frame starts
	/// 256 px left of it and 64 px above it.
	/// </summary>
	public const int progressBarWidth = 512;
	public const int progressBarHeight = 128;

	/// <summary>
	/// Draws a fixed 250 by 80 box titled label_, the value with two decimals (0.456 shows as 0.46)
	/// and a slider 40 px down. It returns the slider's value, which is curVal unless the user
	/// dragged it this frame.
	/// </summary>
	public static float LabeledSlider (int x, int y, string label_, float minVal, float maxVal, float curVal) 
	{
        GUI.skin = GUISkins.instance().defaultMediumSkin;
		GUI.Box (new Rect (x, y, sliderWidth, sliderHeight), label_);
	    GUI.Label(new Rect(x, y+50, 230, 30), string.Format("{0:F2}", curVal));
		return GUI.HorizontalSlider (new Rect (x+10, y+40, 230, 20), curVal, minVal, maxVal);
	}
    /// <summary>
    /// Sizes itself from pos. The height is raised to at least three times the label's text height,
    /// then split into thirds for the title, the value and the slider. Example: with text 20 px
    /// high and pos.height 40, the box becomes 60 high and each row 19.8, with the value at y+19.8
    /// and the slider at y+39.6.
    /// </summary>
    public static float LabeledSlider(Rect pos, string label_, float minVal, float maxVal, float curVal)
    {
        GUI.skin = GUISkins.instance().defaultSmallSkin;
        GUIContent content = new GUIContent(label_);  
        int height = (int)GUI.skin.label.CalcSize(content).y;
        Debug.Log("height: "+height);
        int yPos = 3 * height;
        if (pos.height<yPos)
        {
            pos.height = yPos;
        }
        GUI.Box(pos, label_);
        pos.height = 0.33f * pos.height;
        pos.y += pos.height;
        GUI.Label(pos, string.Format("{0:F2}", curVal));
        pos.y += pos.height;
        return GUI.HorizontalSlider(pos, curVal, minVal, maxVal);
    }
    /// <summary>
    /// Uses the same layout as the Rect overload above but with the medium skin. Before the rect is
    /// cut into rows, it writes the box as drawn, after any height increase, to actualPos.
    /// </summary>
    public static float LabeledSlider(Rect pos, string label_, float minVal, float maxVal, float curVal, ref Rect actualPos)
    {
        GUI.skin = GUISkins.instance().defaultMediumSkin;
        GUIContent content = new GUIContent(label_);
        int height = (int)GUI.skin.label.CalcSize(content).y;
        int yPos = 3 * height;
        if (pos.height < yPos)
        {
            pos.height = yPos;
        }
        actualPos = pos;
        GUI.Box(pos, label_);
        pos.height = 0.33f * pos.height;
        pos.y += pos.height;
        GUI.Label(pos, string.Format("{0:F2}", curVal));
        pos.y += pos.height;
        return GUI.HorizontalSlider(pos, curVal, minVal, maxVal);
    }


	/// <summary>
	/// The float slider value is cast to int, which truncates toward zero, so 3.9 returns 3.
	/// </summary>
	public static int LabeledIntSlider (int x, int y, string label_, int minVal, int maxVal, int curVal) 
	{   
        GUI.skin = GUISkins.instance().defaultMediumSkin;
		GUI.Box (new Rect (x, y, sliderWidth, sliderHeight), label_);
	    GUI.Label(new Rect(x, y+50, 230, 30), string.Format("{0:F0}", curVal));
		return (int)GUI.HorizontalSlider (new Rect (x+10, y+40, 230, 20), curVal, minVal, maxVal);
	}
	/// <summary>
	/// An out-of-range selected index is reset to 0 before args[selected] is read. The box grows
	/// with the row count: 7 items at 3 per line give 3 rows and a height of 60 + 105 = 165.
	/// </summary>
	public static int selectionGrid (int x, int y, int width, string label_, string[] args, int selected, int itemsPerLine_ )
	{
        if (selected >= args.Length)
        {
            selected = 0;
        }

        // The count is rounded up: 7 items at 3 per line give 3 lines, 8 items also 3. Up to
        // itemsPerLine items take one line. itemsPerLine_ must be nonzero when args is longer than it.
        int lines = args.Length > itemsPerLine_ ? (args.Length + itemsPerLine_ - 1) / itemsPerLine_ : 1;
        int height = 60 + 35 * lines;
        GUI.skin = GUISkins.instance().defaultMediumSkin;
		GUI.Box (new Rect (x, y, width, height), label_);
        GUI.Label(new Rect(x, y + 20, width - 20, 30), args[selected]);
        return GUI.SelectionGrid(new Rect(x + 10, y + 50, width - 20, 35 * lines), selected, args, itemsPerLine_);
    }
    /// <summary>
    /// Uses pos as given. The grid starts 30 px below the top and is 35 px shorter, which leaves
    /// room for the title.
    /// </summary>
    public static int selectionGrid(Rect pos, string label_, string[] args, int selected, int itemsPerLine_ )
    {
        if (selected >= args.Length)
        {
            selected = 0;
        }

        int lines = args.Length > itemsPerLine_ ? (args.Length + itemsPerLine_ - 1) / itemsPerLine_ : 1;
        GUI.skin = GUISkins.instance().defaultMediumSkin;
        GUI.Box(pos, label_);
        pos.height -= 35;
        pos.y += 30;
        return GUI.SelectionGrid(pos, selected, args, itemsPerLine_);
    }
    /// <summary>
    /// Works as above, but style is used only for the box, and the grid is moved down and shortened
    /// by 20 px.
    /// </summary>
    public static int selectionGrid(Rect pos, string label_, string[] args, int selected, int itemsPerLine_, GUIStyle style)
    {
        if (selected >= args.Length)
        {
            selected = 0;
        }

        int lines = args.Length > itemsPerLine_ ? (args.Length + itemsPerLine_ - 1) / itemsPerLine_ : 1;
        GUI.skin = GUISkins.instance().defaultMediumSkin;
        GUI.Box(pos, label_, style);
        pos.height -= 20;
        pos.y += 20;
        return GUI.SelectionGrid(pos, selected, args, itemsPerLine_);
    }

    /// <summary>
    /// Centred on (x, y) with a 512 by 128 frame. The inner bar is inset by 5 px on each side and
    /// scales with progress (0 to 1), and the label shows whole percent, so 0.456 displays 45.
    /// </summary>
    public static void ProgressBar(int x, int y, float progress_)
    {
        GUI.DrawTexture(new Rect (x-256,y-64,progressBarWidth,progressBarHeight), progressBackground );
        GUI.DrawTexture(new Rect (x-256+5,y-64+5,502*progress_,118), progressForeground );
        GUI.skin = GUISkins.instance().defaultMediumSkin;
        GUI.Label(new Rect(x+220,y-64+20, 30, 30), "" + (int)(progress_ * 100));
    }

    /// <summary>
    /// Progress 0.25 shows the left 128 px of the 512 px foreground. The group clips the
    /// foreground, which is drawn at full size from the group's origin.
    /// </summary>
    public static void ProgressBarCrop(int x, int y, float progress)
    {
        Rect pos = new Rect(x - 256, y - 64, progressBarWidth, progressBarHeight);
        GUI.DrawTexture(pos, pBack, ScaleMode.ScaleAndCrop);
        Rect clipRect = pos;
        clipRect.width = progress * progressBarWidth;
        GUI.BeginGroup(clipRect);
        GUI.DrawTexture(new Rect(0,0,pos.width,pos.height), pFore);
        GUI.EndGroup();
        GUI.skin = GUISkins.instance().defaultMediumSkin;
    }
    public static void SongProgressBar(Rect pos, float progress, bool isBlue)
    {
        GUI.DrawTexture(pos, songProgressBack, ScaleMode.StretchToFill);
        Rect clipRect = pos;
        clipRect.width = progress * pos.width;
        GUI.BeginGroup(clipRect);
        Texture2D toDraw = isBlue ? songProgressBlue : songProgressGreen;
        GUI.DrawTexture(new Rect(0,0,pos.width,pos.height), toDraw);
        GUI.EndGroup();
    }
    /// <summary>
    /// steps adds a fixed share of the width to a base share. Steps 1 fills 0.2213 + 0.1119 =
    /// 0.3332 of pos.width, and steps 5 fills 0.7808. From 7 steps on, the sum passes the full
    /// width.
    /// </summary>
    public static void MultiProgressBar(Rect pos, int steps)
    {
        GUI.DrawTexture(pos, multiProgressBack, ScaleMode.StretchToFill);
        float fill = 0.2213f;
        float stepFill = 0.1119f;
        fill += steps * stepFill;
        Rect clipRect = pos;
        clipRect.width = fill * pos.width;
        GUI.BeginGroup(clipRect);
        GUI.DrawTexture(new Rect(0, 0, pos.width, pos.height), multiProgressFront);
        GUI.EndGroup();
    }

    /// <summary>
    /// Uses the same frame and layout as the int LabeledSlider, with ON or OFF as the value text.
    /// paramName is the toggle's own caption.
    /// </summary>
    public static bool FramedToggle(int x, int y, bool selected, string label, string paramName)
    {
        GUI.skin = GUISkins.instance().defaultMediumSkin;
        GUI.Box(new Rect(x, y, sliderWidth, sliderHeight), label);
        GUI.Label(new Rect(x, y + 50, 230, 30), selected ? "ON" : "OFF");
        return GUI.Toggle(new Rect(x+10, y + 40, 230, 20), selected, paramName);
    }
}
