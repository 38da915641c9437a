using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The levels in play order and the two thumbnail templates. The first copy to wake becomes
/// Instance and survives scene loads, so levels unlocked in a race stay unlocked; a later copy
/// removes itself.
/// </summary>
public class LevelSelectSettings : MonoBehaviour
{
	public static LevelSelectSettings Instance;
	
	public List<LevelSettings> levelSettings;
	public GameObject defaultLevel;
	public GameObject defaultLockedLevel;
	
	void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
