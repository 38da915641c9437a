/*
 * Runs one race scene's HUD and flow. Start finds every CarRaceController, picks the user's car
 * and flashes the ready sprite, and the race starts when that flash ends. In the InGame state,
 * each Update feeds input to the user's car and ranks all cars. It then refreshes the label, or
 * stops the race once the user's lap count reaches m_totalLaps. StopRace flashes the won or lost
 * sprite, and the end of that flash opens the pause menu. m_gameState decides which of these steps
 * run, and the button handlers reset time scale and audio before loading another scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameGUI : MonoBehaviour 
{
	/// <summary>
	/// Assigned in Start, so it is null until a race scene's Start has run.
	/// </summary>
	public static InGameGUI Instance;

	public string m_homeLevel;
	public UILabel m_guiLabel;
	public GameObject m_pauseMenuContainer;
	
	public GameObject m_gameWonSprite;
	public GameObject m_gameLostSprite;
	public GameObject m_readySprite;
	
	public GameObject m_nextLevelButton;
	public GameObject m_acceleratorButton;
	public GameObject m_brakeButton;
	
	/// <summary>
	/// The race ends when the user's Lap reaches this value; the HUD shows laps as Lap + 1 out of
	/// it.
	/// </summary>
	public int m_totalLaps = 4;
	
	enum GameState
	{
		Ready, InGame, Paused, Over
	}
	
	private bool m_paused;
	private int m_userPosition;
	private float m_lastRespawnTime;
	/// <summary>
	/// Carried between frames through InputProcessor.processInput, which returns the updated value
	/// to be passed back next frame.
	/// </summary>
	private bool m_brakeRelease;
	private GameState m_gameState;
	
	private InputProcessor m_inputProcessor;
	private CarControl m_userCarControl;
	private CarRaceController m_userController;
	/// <summary>
	/// Re-sorted every InGame frame into race order, so index 0 is the leader.
	/// </summary>
	private CarRaceController[] m_raceControllers;
	
	
	void Start()
	{
		Instance = this;
		m_gameState = GameState.Ready;
		
		AdmobAd.Instance().HideBannerAd();
		
		m_inputProcessor = FindObjectOfType(typeof(InputProcessor)) as InputProcessor;
		
		m_raceControllers = FindObjectsOfType<CarRaceController>();
		for (int i = 0; i < m_raceControllers.Length; ++i)
		{
			CarRaceController controller = m_raceControllers[i];
			// Only the first user-controlled controller found is used.
			if (controller.UserControlled)
			{
				m_userController = controller;
				break;
			}
		}
		
		m_userCarControl = m_userController.GetComponent(typeof(CarControl)) as CarControl;
		
		// Before the race the user is shown in last place: index Length - 1 becomes position
		// Length once showInfo adds one.
		showInfo(m_userController, m_raceControllers.Length - 1);
		
		// Time scale is global, so it is reset here in case the previous scene left it at 0.
		Time.timeScale = 1f;
		
		// When the ready sprite's flash ends, OnFlashSpriteEnded starts the race because the state
		// is still Ready.
		FlashSprite flashSprite = m_readySprite.AddComponent<FlashSprite>();
		flashSprite.OnFlashSpriteEnded += new FlashSprite.FlashSpriteEndedHandler(OnFlashSpriteEnded);
		flashSprite.Duration = 4f;
	}
	
	private void StartRace()
	{
		m_gameState = GameState.InGame;
		NGUITools.SetActive(m_acceleratorButton, true);
		NGUITools.SetActive(m_brakeButton, true);
		
		for (int i = 0; i < m_raceControllers.Length; ++i)
		{
			CarRaceController controller = m_raceControllers[i];
			controller.StartRacing();
		}
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape goes home on the end screen; in any other state it toggles the pause menu,
			// even before the race starts.
			if (m_gameState == GameState.Over)
				OnHomeClicked();
			else
				Pause();
			return;
		}
		
		if (m_gameState != GameState.InGame)
			return;
		
		if (m_raceControllers.Length == 0)
			return;
		
		// The false argument selects InputProcessor's direct gear mode, where braking at low speed
		// engages reverse without a full stop first.
		m_brakeRelease = m_inputProcessor.processInput(m_userCarControl, false, m_brakeRelease);
		
		// Sorting with Compare puts the car with more waypoints passed first, then the one nearer
		// its next waypoint.
		System.Array.Sort(m_raceControllers, Compare);

		for (int i = 0; i < m_raceControllers.Length; ++i)
		{
			CarRaceController controller = m_raceControllers[i];
			if (controller.UserControlled)
			{
				m_userPosition = i;
				break;
			}
		}
		
		// Uses this frame's rank, so only position 0 counts as a win.
		if (m_userController.Lap >= m_totalLaps)
		{
			StopRace(m_userPosition == 0);
			return;
		}
		
		showInfo(m_userController, m_userPosition);
	}
	
	/// <summary>
	/// Shared by the ready sprite and the won/lost sprite; m_gameState tells which one ended.
	/// </summary>
	private void OnFlashSpriteEnded(GameObject go)
	{
		NGUITools.SetActive(go, false);
		if (m_gameState == GameState.Ready)
		{
			StartRace();
		}
		else if (m_gameState == GameState.Over)
		{
			// Pause toggles, so from an unpaused state this freezes time and shows the pause menu
			// over the finished race.
			Pause();
		}
	}
	
	public void OnRespawndClicked()
	{
		// Respawns at most once per 0.5 seconds of game time; Time.time does not advance while
		// timeScale is 0.
		if (m_userController != null && Time.time - m_lastRespawnTime > 0.5f)
		{
			m_userController.Respawn();
			m_lastRespawnTime = Time.time;
		}
	}
	
	public void OnRestartClicked()
	{		
		// Time scale and audio pause are global and outlast the scene load, so they are restored
		// before reloading.
		Time.timeScale = 1f;
		AudioListener.pause = false;
		AdmobAd.Instance().ShowInterstitialAd();
		Application.LoadLevel(Application.loadedLevelName);
	}
	
	public void OnHomeClicked()
	{
		Time.timeScale = 1f;
		AudioListener.pause = false;
		Application.LoadLevel(m_homeLevel);
	}
	
	public void OnNextClicked()
	{
		Time.timeScale = 1f;
		AudioListener.pause = false;
		AdmobAd.Instance().ShowInterstitialAd();
        // Not null-checked here; StopRace only activates the Next button when a following level
        // exists.
        LevelSettings settings = getNextLevel();
		Application.LoadLevel(settings.sceneName);

	}
	
	/// <summary>
	/// Each call flips the paused state; a time scale of 0 halts physics and Time.time while the
	/// menu is shown.
	/// </summary>
	public void Pause() 
	{
		m_paused = !m_paused;
		AudioListener.pause = m_paused;
		Time.timeScale = (m_paused) ? 0f : 1f;
		NGUITools.SetActive(m_pauseMenuContainer, m_paused);
	}
	
	public void StopRace(bool didUserWin)
	{
		GameObject go;
		LevelSettings settings = getNextLevel();

		Camera.main.gameObject.GetComponent<SmoothFollow>().EndRace();
		
		m_gameState = GameState.Over;
		for (int i = 0; i < m_raceControllers.Length; ++i)
		{
			CarRaceController controller = m_raceControllers[i];
			controller.StopRacing();
		}
		
		if (didUserWin)
		{
			go = m_gameWonSprite;
			if (settings != null)
                settings.Unlock();
		}
		else
		{
			go = m_gameLostSprite;
		}
		
		// Next is offered only after a win with a following level; on the last level settings is
		// null and the button stays hidden.
		NGUITools.SetActive(m_nextLevelButton, didUserWin && settings != null);
		NGUITools.SetActive(go, true);

		FlashSprite flashSprite = go.AddComponent<FlashSprite>();
		flashSprite.OnFlashSpriteEnded += new FlashSprite.FlashSpriteEndedHandler(OnFlashSpriteEnded);
		flashSprite.Duration = 4f;	
	}

    /// <summary>
    /// Returns the level listed after the current scene in LevelSelectSettings, or null. Example:
    /// with scenes A, B, C and current B, the loop stops at 1 and C is returned. For C, i becomes 3
    /// and null is returned. An unlisted scene leaves i at Count, then Count + 1, which also gives
    /// null.
    /// </summary>
    LevelSettings getNextLevel()
    {
        string currentName = Application.loadedLevelName;

        List<LevelSettings> settings = LevelSelectSettings.Instance.levelSettings;
        int i = 0;

        for (; i < settings.Count; i++) {
            if (settings[i].sceneName.Equals(currentName))
                break;
        }

        i++;

        if (i < settings.Count) {
            return settings[i];
        }

        return null;
    }
	
	private void showInfo(CarRaceController controller, int position)
	{
		// Converts the 0-based rank to 1-based. The suffixes are 1st, 2nd and 3rd, and "th" for
		// every other number, including 21 and 22.
		position++;
		string postfix = string.Empty;
		switch (position) 
		{
		case 1:
			postfix = "st";
			break;
		case 2:
			postfix = "nd";
			break;
		case 3:
			postfix = "rd";
			break;
		default:
			postfix = "th";
			break;
		}
		
		int lap = controller.Lap + 1;
		string LapInfo = "Laps " + lap + "/" + m_totalLaps;
		string info = "Pos " + position + postfix + "/" + m_raceControllers.Length;
		m_guiLabel.text = LapInfo + "   " + info;
		
		// Negative remaining time shows as zero. Example: 125 seconds gives Floor(125/60) = 2 and
		// 125 % 60 = 5, shown as 02:05.
		float timeLeft = controller.m_TimeLimit;
		if (timeLeft < 0)
			timeLeft = 0;
		string minutes = Mathf.Floor(timeLeft / 60).ToString("00");
		string seconds = Mathf.Floor(timeLeft % 60).ToString("00");

		m_guiLabel.text = "Health " + controller.m_Health + "% - Time Left: " + minutes + ":" + seconds;
	}
	
	/// <summary>
	/// Comparison for Array.Sort; a negative result puts controller first. More WaypointsPassed
	/// ranks higher, and on a tie the car nearer its next waypoint ranks higher. Equal on both
	/// gives 0.
	/// </summary>
	private int Compare(CarRaceController controller, CarRaceController otherController)
	{
		if (controller.WaypointsPassed > otherController.WaypointsPassed)
			return -1;
		
		if (controller.WaypointsPassed < otherController.WaypointsPassed)
			return 1;
		
		if (controller.DistanceToWaypoint > otherController.DistanceToWaypoint)
			return 1;
		
		if (controller.DistanceToWaypoint < otherController.DistanceToWaypoint)
			return -1;
		
		return 0;
	}
}
