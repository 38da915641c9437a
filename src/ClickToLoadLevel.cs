using UnityEngine;

/// <summary>
/// Any click or touch loads levelName. With a fade texture it first adds a FadeOut, which calls
/// onFadedOut here once the screen is covered; further clicks during the fade add no other.
/// </summary>
public class ClickToLoadLevel : MonoBehaviour
{
    public string levelName;
    public Texture2D fadeTexture; 

    private void Update()
    {
        if ((Input.GetMouseButtonDown(0) || Input.touchCount > 0) && GetComponent<FadeOut>() == null)
        {
            if (fadeTexture)
            {                
                FadeOut fo= gameObject.AddComponent<FadeOut>();
                fo.onFadeOutDelegate = this.gameObject;
                fo.fadeTexture = fadeTexture;
            }
            else
            {
                Application.LoadLevel(levelName);
            }
        }
    }

    /// <summary>
    /// Reached only by name, through FadeOut's SendMessage.
    /// </summary>
    private void onFadedOut()
    {
        Application.LoadLevel(levelName);
    }
}
