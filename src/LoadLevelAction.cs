/*
 * Holds one level's settings and, when asked, loads its scene asynchronously; it does nothing if
 * no settings were given.
 */
using UnityEngine;
using TouchScript.Gestures;


public class LoadLevelAction : MonoBehaviour
{
	private LevelSettings m_settings;

	
	public LevelSettings Settings { set { m_settings = value; } }
	
	public void LoadLevel()
	{
		if (m_settings == null)
			return;
		
		Application.LoadLevelAsync(m_settings.sceneName);
	}
}
