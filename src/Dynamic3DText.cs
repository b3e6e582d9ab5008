/*
 * Spawns a copy of the prefabs/PointsFlash resource with the given text, uniform scale and
 * material colour, then attaches Timed3DTextFadeOut, which parents it to the camera, moves it and
 * destroys it.
 */
using UnityEngine;

public class Dynamic3DText : MonoBehaviour 
{
	public static Color RED = new Color(128, 0, 0);
	public static Color GREEN = new Color(0, 128, 0);
	public static Color BLUE = new Color(0, 0, 128);
    public static void Create(string text_, float scale_, Color c_)
    {
        GameObject textObject = (GameObject)Instantiate(Resources.Load("prefabs/PointsFlash"));
        textObject.transform.localScale = new Vector3(scale_, scale_, scale_);
        TextMesh textMeshComponent = textObject.GetComponent<TextMesh>();
        textMeshComponent.text = text_;
        textObject.renderer.material.color = c_;
		textObject.AddComponent<Timed3DTextFadeOut> ();

    }
}
