/*
 * Switches between the menu, in-game, tutorial and second-chance panels and forwards button
 * actions to GameController, LevelController and BallController. The tutorial panel shows until
 * the first shot, with that state kept in PlayerPrefs. Shot icons and the shot count text are
 * redrawn from the values passed in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {

	public static UIController instance;

	public GameObject menuPanel;

	public GameObject ingamePanel;

	public GameObject tutoPanel;

	public GameObject secondChancePanel;

	public Text levelText;

	public Text shootCount;

	public List<Image> ballCountClaimList;

	/// <summary>
	/// 0 means the tutorial is not done yet; it is set to 1 on the first shot and kept across
	/// sessions.
	/// </summary>
	int IS_TUTO
	{
		get{ return PlayerPrefs.GetInt ("IS_TUTO", 0);}
		set{PlayerPrefs.SetInt ("IS_TUTO", value);}

	}


	void Awake()
	{
		instance = this;
	}


	public void StartGame()
	{
		menuPanel.SetActive(false);
		ingamePanel.SetActive(true);
		if (IS_TUTO == 0) {
			tutoPanel.SetActive (true);	
		} else {
			tutoPanel.SetActive (false);
		
		}

		GameController.instance.StartGame();
	}

	public void ballShoot()
	{		
		if (IS_TUTO == 0) {
			IS_TUTO = 1;
			tutoPanel.SetActive (false);	
		}

	}


	public void UpdateShootCount(int maxShootCount ,int count)
	{
		// All icons are hidden first, so a smaller budget than the previous level leaves no extra
		// icons; maxShootCount must not exceed the list length.
		foreach (var item in ballCountClaimList) {
			item.gameObject.SetActive(false);	
		}
		for (int i = 0; i < maxShootCount; i++) {
			ballCountClaimList[i].gameObject.SetActive(true);	
			// Spent shots are dimmed: with max 3 and count 1, icon 0 is white and icons 1 and 2
			// use the dim colour.
			if(i >= count)
			{
				ballCountClaimList[i].color = new Color(53.0f/255.0f,14.0f/255.0f,14.0f/255.0f,105.0f/255.0f);
			}else
			{
				ballCountClaimList[i].color = Color.white;
			}

		}


		shootCount.text = "x" + count;


	}


	public void GoToMainMenu()
	{

		menuPanel.SetActive(true);
		ingamePanel.SetActive(false);
		GameController.instance.gameState = GameState.Menu;

		// Every return to the menu, after success or game over, requests an ad.
		AdManager.instance.showAd();

	}

	public void setLevelText(int lvl)
	{
		levelText.text = "LEVEL " + lvl;
	}

	/// <summary>
	/// Declining the second chance ends the round like a plain game over and reloads the same
	/// level.
	/// </summary>
	public void continueClicked()
	{
		secondChancePanel.SetActive(false);
		GoToMainMenu();
		LevelController.instance.LoadCurrentLevel(false);
		BallController.instance.ResetPosition();
	}
	public void showSecondChancePanel()
	{
		ingamePanel.SetActive(false);
		menuPanel.SetActive(false);
		secondChancePanel.SetActive(true);
	}

	public void secondChanceClicked()
	{
		secondChancePanel.SetActive(false);
		ingamePanel.SetActive(true);
		menuPanel.SetActive(false);
		GameController.instance.secondChanceClicked();
	}

}
