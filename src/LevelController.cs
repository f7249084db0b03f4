/*
 * Loads level prefabs and tracks progress. The 1-based level number is stored in PlayerPrefs, and
 * LoadCurrentLevel maps it to an entry in levels and replaces the instantiated level object. The
 * getters derive the shot budget and the target ball count from that entry and that object. Levels
 * 10 to 29 and levels past the end of the list reuse random entries from 30 onward.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelController : MonoBehaviour {

	public List<LevelInfo> levels;

	public static LevelController instance;

	public LevelInfo currentInfo;

	private int lastLoadedLevel;




	/// <summary>
	/// Read and written through PlayerPrefs on every access, defaulting to 1 on first run.
	/// </summary>
	public int currentLevel
	{
		get
		{
			return PlayerPrefs.GetInt("currentLevel",1);
		}


		set
		{
			PlayerPrefs.SetInt("currentLevel",value);
		}
	}

	GameObject levelObject;

	void Awake()
	{
		instance = this;
	}

	void Start () {

		UIController.instance.setLevelText(currentLevel);


	}
	public void LevelSuccessful()
	{
		currentLevel++;
		PlayerPrefs.SetInt("currentLevel",currentLevel);
		UIController.instance.setLevelText(currentLevel);
	}


	public void LoadCurrentLevel(bool isNewLevelRequested) {
		
		int levelToLoad = currentLevel;
		if(currentLevel > levels.Count)
		{
			// A retry keeps the same level instead of drawing a new random one.
			if(!isNewLevelRequested)
			{
				levelToLoad = lastLoadedLevel;

			}else
			{
				// Integer Random.Range excludes its upper bound, so this picks from 30 through
				// levels.Count, e.g. 30 to 40 for 40 entries.
				levelToLoad = Random.Range(30,levels.Count + 1);
			}
		}

		// Levels 10 to 29 also draw from the random pool, so their own list entries are not
		// loaded.
		if(currentLevel > 9 && currentLevel < 30)
		{

			if(!isNewLevelRequested)
			{
				levelToLoad = lastLoadedLevel;

			}else
			{
				levelToLoad = Random.Range(30,levels.Count + 1);
			}

		}


		// Remembered so that a retry with false reloads the identical level.
		lastLoadedLevel = levelToLoad;
		Object.Destroy(levelObject);
		// levelToLoad is 1-based, hence the minus one.
		currentInfo = levels[levelToLoad - 1];
		levelObject = Instantiate(currentInfo.level);
		levelObject.SetActive(true);
	}

	public int GetShootCountByLevel()
	{
		if(currentInfo == null)
		{
			return 0;
		}
		// Past the end of the list, levels get one shot fewer but no fewer than 2: shootCount 4
		// becomes 3, and 2 stays 2.
		if(currentLevel > levels.Count && currentInfo.shootCount > 2)
		{
			return currentInfo.shootCount -1;
		}
		return currentInfo.shootCount;
	}

	public int GetCurrentBallCountByLevel()
	{
		if(levelObject == null)
		{
			return 0;
		}

		// Only direct children carrying TargetBall are counted; nested objects are not.
		int childCount = levelObject.transform.childCount;
		int ballCount = 0;
		for (int i = 0; i < childCount; i++) {
			if(levelObject.transform.GetChild(i).GetComponent<TargetBall>() != null)
			{
				ballCount++;
			}
		}
		return ballCount;
	}
}

/// <summary>
/// One list entry, holding the level prefab and its shot budget.
/// </summary>
[System.Serializable]
public class LevelInfo
{
	public GameObject level;
	public int shootCount;
}
