/*
 * Runs one level's round as a singleton. StartGame reads the target ball count and shot budget
 * from LevelController. Each shot and each destroyed target ball lowers a counter, and these
 * counters decide between a delayed level-success sequence and game over. Game over offers one
 * rewarded second chance before returning to the menu and reloading the same level. Progress is
 * tracked in gameState, which other scripts both read and set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;


public enum GameState
{
    Menu, Ingame
}

public class GameController : MonoBehaviour {

	public static GameController instance;

	public GameState gameState;

	private int ballCountByLevel;

	private int shootCount;

	private int maxShootCount;

	private bool secondChanceAvailable = true;
	

	void Awake()
	{
		// Assigned in Awake so the singleton exists before any Start method calls
		// GameController.instance.
		instance = this;
		GameAnalytics.Initialize();
	}

	void Start () {

		gameState = GameState.Menu;
		// true asks for a new level, so in the random range a fresh level is drawn rather than the
		// last one repeated.
		LevelController.instance.LoadCurrentLevel(true);
		Debug.Log(LevelController.instance.GetCurrentBallCountByLevel());



	}

	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown(KeyCode.Q))
		{
			PlayerPrefs.DeleteAll();
		}

		if (Input.GetKeyDown(KeyCode.L))
		{
			StopCoroutine("LevelSuccessfulAnim");
			StartCoroutine("LevelSuccessfulAnim");
		}

	}

	public void StartGame()
	{		
		// gameState stays Menu for 0.5 s until ChangeGameState switches it to Ingame.
		StartCoroutine(ChangeGameState());
		// Must follow LoadCurrentLevel, since the count comes from the TargetBall children of the
		// instantiated level.
		ballCountByLevel = LevelController.instance.GetCurrentBallCountByLevel();
		shootCount = LevelController.instance.GetShootCountByLevel();
		maxShootCount = shootCount;
		BallController.instance.ResetPosition();
		UIController.instance.UpdateShootCount(maxShootCount,shootCount);
		// Resets the one-time second chance for each new round.
		secondChanceAvailable = true;


	}


	IEnumerator ChangeGameState()
	{
		yield return new WaitForSeconds(0.5f);
		gameState = GameState.Ingame;
	}


	public void BallDestroy()
	{
		// Each target ball calls this once, guarded by its willDestroy flag; reaching zero means
		// the level is cleared.
		ballCountByLevel--;
		if(ballCountByLevel <= 0)
		{
			// Stopping by name first restarts the one-second delay instead of running two copies;
			// the name form is needed because StopCoroutine by string only stops coroutines
			// started by string.
			StopCoroutine("LevelSuccessfulAnim");
			StartCoroutine("LevelSuccessfulAnim");
		}
	}

	IEnumerator LevelSuccessfulAnim()
	{
	
		yield return new WaitForSeconds(1f);
		gameState = GameState.Menu;
		LevelController.instance.LevelSuccessful();
		LevelController.instance.LoadCurrentLevel(true);
		BallController.instance.ResetPosition();
		UIController.instance.GoToMainMenu();
		
	}


	public void BallShoot()
	{
		shootCount--;
		UIController.instance.UpdateShootCount(maxShootCount,shootCount);
	}


	public bool CanShoot()
	{
		// Shots are allowed only while the budget is positive; secondChanceClicked restores it to
		// 1.
		return shootCount > 0;
	}


	public void BallStop()
	{		
		// Game over only when the shots are spent and target balls remain; if all balls are gone,
		// LevelSuccessfulAnim handles the round.
		if(shootCount <= 0 && ballCountByLevel > 0)
		{
			Debug.Log("GameOver");
			
			// The second chance is offered at most once per round, and only when a rewarded ad
			// reports it is available.
			if(secondChanceAvailable && AdManager.instance.isIncentivizedAvailable())
			{
				UIController.instance.showSecondChancePanel();
			}else
			{
				UIController.instance.GoToMainMenu();
				// false reloads the last loaded level instead of drawing a new random one.
				LevelController.instance.LoadCurrentLevel(false);
				BallController.instance.ResetPosition();
			}

		}
	}


	public void secondChanceClicked()
	{
		secondChanceAvailable = false;
		// Grants exactly one more shot; maxShootCount is unchanged, so the UI shows one bright
		// icon and the rest dimmed.
		shootCount = 1;
		UIController.instance.UpdateShootCount(maxShootCount,shootCount);
		gameState = GameState.Ingame;
		BallController.instance.secondChanceClicked();
	}



}
