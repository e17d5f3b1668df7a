/*
 * Steps through the tutorial's pages. Init shows a starting page chosen by the current mastery
 * rank, NextStep moves forward one page, FinalStep jumps to a fixed page, and ExitTutorial records
 * a one-time completion event before handing control back to the game logic.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HiddenScenesTutorialPanel : BasicCanvasFader
{
	public HiddenScenesGameLogic model;
	public GameObject[] panels;

	private int currentPanel;

	public void Init()
	{
		HidePanels();
		// A rank outside 1 to 5 leaves every page hidden and keeps the previous currentPanel.
		switch (model.currentMastery)
		{
			case 1:
				currentPanel = 0;
				panels[0].SetActive(true);
			break;
			case 2:
				currentPanel = 6;
				panels[6].SetActive(true);	
			break;
			case 3:
				currentPanel = 7;
				panels[7].SetActive(true);
			break;
			case 4:
				currentPanel = 8;
				panels[8].SetActive(true);
			break;
			case 5:
				currentPanel = 12;
				panels[12].SetActive(true);
			break;
		}
	}
	public void NextStep()
	{
		// currentPanel must stay below panels.Length, or the lookup on the next line throws.
		currentPanel++;

		HidePanels();
		panels[currentPanel].SetActive(true);
	}
	public void FinalStep()
	{
		HidePanels();
		panels[5].SetActive(true);
	}

	public void ExitTutorial()
	{

		// The logVars flag makes the completion event fire and save only once across sessions.
		if (!GamePersistence.current.logVars[GameSettings.FIRSTPLAYFUNNEL_TUTORIAL_QUIT])
		{
			model.gameCore.LogCustomEvent("FirstPlayFunnel:TutorialFinal:Complete",0);
			GamePersistence.current.logVars[GameSettings.FIRSTPLAYFUNNEL_TUTORIAL_QUIT] = true;
			SaveLoad.Save();
		}
		model.QuitHelp();
	}

	private void HidePanels()
	{
		foreach (GameObject go in panels)
		{
			go.SetActive(false);
		}
	}
}
