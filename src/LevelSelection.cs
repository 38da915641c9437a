/*
 * Builds the level-select screen. Start adds a pan gesture to the background and lays out one
 * thumbnail per entry in LevelSelectSettings, with unlocked ones tappable and locked ones inert.
 * Thumbnails sit side by side, m_levelsPerScreen to a screen width, and panning slides the main
 * camera sideways between the first and last page. A recognised tap loads that thumbnail's level
 * through its LoadLevelAction and plays the loading tween.
 */
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Events;

public class LevelSelection : MonoBehaviour
{
	public int m_levelsPerScreen = 4;
	public GameObject m_background;
	public TweenAlpha m_loadingTween;
	
	private bool m_loading;
	private Vector3 m_startPosition;
	private Vector3 m_endPosition;
	private PanGesture m_panGesture;
	private LevelSelectSettings settings;
	
	private void Start()
	{
		if (m_background)
		{
		 	m_panGesture = m_background.AddComponent<PanGesture>();
			m_panGesture.StateChanged += onPanEvent;
		}
		
		GenerateLevelSelection();
	}
	
	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
	
	public void GenerateLevelSelection()
	{
		// The index never advances, so each pass destroys the current first child.
		// DestroyImmediate removes it at once, so the loop ends when no children remain.
		for (int i = 0; i < transform.childCount; --i,++i)
		{
			DestroyImmediate(transform.GetChild(i).gameObject);
		}
		
		Camera cam = Camera.main;
		settings = LevelSelectSettings.Instance;
		
		int offsetY = 60;
		
		Vector3 screen00 = cam.ScreenToWorldPoint(Vector3.zero);
		// The top corner is taken 60 pixels above the screen, which raises the vertical centre
		// computed below.
		Vector3 screen11 = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, cam.pixelHeight + offsetY, 0f));
		
		// Each level gets a slot one width wide, and offsetX sits half a slot left of the screen
		// edge, so thumbnail i is centred in slot i. Example: 4 per screen over 8 world units
		// gives width 2, with centres at left + 1, left + 3 and so on.
		float width = (screen11.x - screen00.x) / m_levelsPerScreen;
		float offsetX = screen00.x - width * 0.5f;
		float posY = screen11.y - (screen11.y - screen00.y) * 0.5f;
		
		m_startPosition = cam.transform.position;
		m_endPosition = m_startPosition;
		
		if (settings.levelSettings.Count > m_levelsPerScreen)
		{
			// Example: 6 levels at 4 per screen let the camera pan 2 slot widths right of where it
			// starts.
			m_endPosition += Vector3.right * (settings.levelSettings.Count - m_levelsPerScreen) * width;
		}
		
		GameObject thumbnail = settings.defaultLevel;
		
		// The template's own tap and load components are removed so copies don't inherit them;
		// each unlocked copy gets fresh ones below.
		TapGesture tapGesture = thumbnail.GetComponent<TapGesture>();
		if (tapGesture != null)
		{
			GameObject.DestroyImmediate(tapGesture);
		}
		
		LoadLevelAction loadLevelAction = thumbnail.GetComponent<LoadLevelAction>();
		if (loadLevelAction != null)
		{
			GameObject.DestroyImmediate(loadLevelAction);
		}
		
		GameObject thumbnailLocked = settings.defaultLockedLevel;
		
		for (int i = 1; i <= settings.levelSettings.Count; i++)
		{
			Vector3 pos = new Vector3(offsetX + width * i, posY, 0f);
			if (settings.levelSettings[i - 1].unlocked)
			{
				GameObject thumb = Instantiate(thumbnail, pos, Quaternion.identity) as GameObject;
				thumb.transform.parent = transform;
				thumb.layer = gameObject.layer;
			
				TextMesh text = thumb.GetComponentInChildren<TextMesh>();
				if (text != null)
				{
					// Labels are 1-based, matching the loop index.
					text.text = string.Empty + i;
				}
			
				TapGesture t = thumb.AddComponent<TapGesture>();
				t.StateChanged += onTapEvent;
			
				LoadLevelAction l = thumb.AddComponent<LoadLevelAction>();
				l.Settings = settings.levelSettings[i - 1];
			}
			else
			{
				GameObject thumb = Instantiate(thumbnailLocked, pos, Quaternion.identity) as GameObject;
				thumb.transform.parent = transform;
				thumb.layer = gameObject.layer;
			}
		}
	}
	
	public void onTapEvent(object sender, GestureStateChangeEventArgs e)
	{
		// m_loading stops a second tap from starting another load.
		if (e.State == Gesture.GestureState.Recognized && !m_loading)
		{
			m_loading = true;
			
			// Keeps only this object's layer in the culling mask, hiding everything else while
			// loading.
			Camera.main.cullingMask = Camera.main.cullingMask & (1 << gameObject.layer);
			TapGesture gesture = sender as TapGesture;
			LoadLevelAction levelToLoad = gesture.gameObject.GetComponent<LoadLevelAction>();
			levelToLoad.LoadLevel();
			if (m_loadingTween != null)
			{
				m_loadingTween.PlayForward();
			}
		}
	}
	
	public void onPanEvent(object sender, GestureStateChangeEventArgs e)
	{
		if (e.State == Gesture.GestureState.Changed || e.State == Gesture.GestureState.Began)
		{
			PanGesture gesture = sender as PanGesture;
			// The camera moves opposite to the finger along x. Overshooting either bound snaps the
			// whole position back to the stored start or end.
			Camera.main.transform.Translate(new Vector3(-gesture.WorldDeltaPosition.x, 0f, 0f));
			if (Camera.main.transform.position.x < m_startPosition.x)
			{
				Camera.main.transform.position = m_startPosition;
			}
			else if (Camera.main.transform.position.x > m_endPosition.x)
			{
				Camera.main.transform.position = m_endPosition;
			}
		}
	}
}
