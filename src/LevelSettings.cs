/// <summary>
/// One entry of the level selection: the scene it loads and whether it can be played yet.
/// </summary>
[System.Serializable]
public class LevelSettings
{
	public string sceneName;
	public bool unlocked;
	
	public void Unlock()
	{
		unlocked = true;
	}
}
