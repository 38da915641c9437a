/*
 * Draws fadeTexture over the whole screen, lowering alpha from 1 by fadeSpeed per second; at 0.5
 * this takes two seconds, then the component removes itself.
 */
using UnityEngine;

public class FadeIn : MonoBehaviour
{
	public Texture2D fadeTexture;
	public float fadeSpeed = 0.5f;
	public int drawDepth = -1000;
	private float alpha = 1.0f;
	
	void OnGUI()
	{		
		if (fadeTexture == null)
		{
			return;
		}
		
		alpha -= fadeSpeed*Time.deltaTime;
		alpha = Mathf.Clamp01 (alpha);
		
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
		
		GUI.depth = drawDepth;
		
		GUI.DrawTexture(new Rect (0, 0, Screen.width, Screen.height), fadeTexture);
		
		if (alpha == 0)
		{
			Destroy(this);
		}
	} 
}
