/*
 * Covers the screen with fadeTexture, raising alpha by fadeSpeed per second until it is opaque. It
 * then sends onFadedOut once to onFadeOutDelegate and keeps drawing at full alpha; nothing is
 * drawn while fadeTexture is null.
 */
using UnityEngine;

public class FadeOut : MonoBehaviour
{	
	public GameObject onFadeOutDelegate;

	public Texture2D fadeTexture;
	public float fadeSpeed = 0.5f;	
	public int drawDepth = -1000;
	
	private bool completed = false;
	private float alpha = 0.0f;
	
	void OnGUI()
	{		
		if (fadeTexture == null)
		{
			return;
		}
		
		if(!completed)
		{
			alpha+= fadeSpeed*Time.deltaTime;
			alpha = Mathf.Clamp01 (alpha);
		}
		else
		{
			alpha = 1.0f;
		}
		GUI.color = new Color( GUI.color.r, GUI.color.g, GUI.color.b, alpha);
		
		GUI.depth = drawDepth;
		
		GUI.DrawTexture(new Rect (0, 0, Screen.width, Screen.height), fadeTexture);
		
		if (alpha == 1 && onFadeOutDelegate != null && !completed)
		{
			completed = true;
			onFadeOutDelegate.SendMessage("onFadedOut");
		}
	} 
}
