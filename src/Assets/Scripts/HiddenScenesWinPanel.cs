/*
 * Shows the end-of-level score breakdown and offers to double it with a rewarded ad. InitWinPanel
 * adds the no-hints and perfect-game bonuses to the base score, applies the mastery multiplier,
 * writes the result back into model.score, fills in the labels and hides every row. Update then
 * reveals the rows one title/value pair at a time: each pair fades in over half a second, and when
 * it reaches full opacity the next pair is activated. The buttons fade in last. If the ad reward
 * is granted, the total is recomputed at twice the value.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using UnityEngine.SceneManagement;
using TMPro;

public class HiddenScenesWinPanel : BasicCanvasFader
{
	public HiddenScenesGameLogic model;
	public GameObject goSubtitle;
	public GameObject goCoinsEarned;
	public GameObject goBaseTitle;
	public GameObject goBaseValue;
	public GameObject goNoHintsBonusTitle;
	public GameObject goNoHintsBonusValue;
	public GameObject goPerfectGameBonusTitle;
	public GameObject goPerfectGameBonusValue;
	public GameObject goStarBonusTitle;
	public GameObject goStarBonusValue;
	public GameObject goDoubleVideoTitle;
	public GameObject goDoubleVideoValue;
	public GameObject goTotalTitle;
	public GameObject goTotalValue;
	public GameObject goButtonDouble;
	public GameObject goButtonBackToMenu;

	/// <summary>
	/// Length in seconds of each reveal stage.
	/// </summary>
	private float fadeSecondsText = .5f;
	private bool fadeInText = false;

	private int textFadeStep;

	/// <summary>
	/// Base score plus bonuses, before the mastery multiplier. The doubling reward reuses it.
	/// </summary>
	private int originalScore;

	private float textT;
	private float textStartTime;

	public void InitWinPanel()
	{
		goSubtitle.GetComponent<TextMeshProUGUI>().SetText("You have completed the\n level on mastery rank " + model.currentMastery + "!");
		originalScore = model.score;
		goBaseValue.GetComponent<TextMeshProUGUI>().SetText(model.score.ToString("n0"));

		goNoHintsBonusValue.GetComponent<TextMeshProUGUI>().SetText("0");
		// Bonuses are added before the multiplier, so they are multiplied too. For example, a base
		// of 1,000 plus a 200 bonus at 1.5x gives 1,800.
		if (model.totalHintsUsed == 0)
		{
			originalScore += GameSettings.BONUS_NO_HINTS_USED;
			goNoHintsBonusValue.GetComponent<TextMeshProUGUI>().SetText(GameSettings.BONUS_NO_HINTS_USED.ToString());
		}

		goPerfectGameBonusValue.GetComponent<TextMeshProUGUI>().SetText("0");
		if (model.perfectGame)
		{
			originalScore += GameSettings.BONUS_PERFECT_GAME;
			goPerfectGameBonusValue.GetComponent<TextMeshProUGUI>().SetText(GameSettings.BONUS_PERFECT_GAME.ToString());
		}

		goStarBonusValue.GetComponent<TextMeshProUGUI>().SetText(GameSettings.MASTERY_MULTIPLIERS[model.currentMastery] + "x");

		goDoubleVideoValue.GetComponent<TextMeshProUGUI>().SetText("TBD");
		goTotalValue.GetComponent<TextMeshProUGUI>().SetText((originalScore * GameSettings.MASTERY_MULTIPLIERS[model.currentMastery]).ToString("n0"));

		goDoubleVideoValue.GetComponent<TextMeshProUGUI>().SetText("TBD");
		goTotalValue.GetComponent<TextMeshProUGUI>().SetText((originalScore * GameSettings.MASTERY_MULTIPLIERS[model.currentMastery]).ToString("n0"));

		// Call this once per win: a second call would take the multiplied score as its new base.
		model.score = Mathf.RoundToInt(originalScore * GameSettings.MASTERY_MULTIPLIERS[model.currentMastery]);

		

		goCoinsEarned.SetActive(false);
		goBaseTitle.SetActive(false);
		goBaseValue.SetActive(false);
		goNoHintsBonusTitle.SetActive(false);
		goNoHintsBonusValue.SetActive(false);
		goPerfectGameBonusTitle.SetActive(false);
		goPerfectGameBonusValue.SetActive(false);
		goStarBonusTitle.SetActive(false);
		goStarBonusValue.SetActive(false);
		goDoubleVideoTitle.SetActive(false);
		goDoubleVideoValue.SetActive(false);
		goTotalTitle.SetActive(false);
		goTotalValue.SetActive(false);
		goButtonDouble.SetActive(false);
		goButtonBackToMenu.SetActive(false);

		goCoinsEarned.GetComponent<TextMeshProUGUI>().alpha = 0;

		goCoinsEarned.SetActive(true);


		// Starting at -1 sends the first half second through the default case, which only touches
		// the still-hidden buttons. It works as a pause before the first row appears.
		textFadeStep = -1;
		textStartTime = Time.time;
		fadeInText = true;
	}

	protected override void Update()
	{
		if (fadeInText)
		{
			// Mathf.Lerp clamps t, so alpha reaches exactly 1 once half a second has passed, and
			// each case's completion test fires on that frame.
			textT = (Time.time - textStartTime) / fadeSecondsText;

			float textAlpha = Mathf.Lerp (0f, 1f, textT);

			// Steps 0 to 6 fade in the seven text stages, and each one activates the next pair at
			// alpha 0 when it finishes. Step 7 falls through to default and fades in the buttons.
			switch (textFadeStep)
			{
				case 0:
					goCoinsEarned.GetComponent<TextMeshProUGUI>().alpha = textAlpha;

					if (textAlpha >= 1f)
					{
						goBaseTitle.GetComponent<TextMeshProUGUI>().alpha = 0;
						goBaseTitle.SetActive(true);
						goBaseValue.GetComponent<TextMeshProUGUI>().alpha = 0;
						goBaseValue.SetActive(true);
						
					}
				break;
				case 1:
					goBaseTitle.GetComponent<TextMeshProUGUI>().alpha = textAlpha;
					goBaseValue.GetComponent<TextMeshProUGUI>().alpha = textAlpha;

					if (textAlpha >= 1f)
					{
						goNoHintsBonusTitle.GetComponent<TextMeshProUGUI>().alpha = 0;
						goNoHintsBonusTitle.SetActive(true);
						goNoHintsBonusValue.GetComponent<TextMeshProUGUI>().alpha = 0;
						goNoHintsBonusValue.SetActive(true);
						
					}
					break;
				case 2:
					goNoHintsBonusTitle.GetComponent<TextMeshProUGUI>().alpha = textAlpha;
					goNoHintsBonusValue.GetComponent<TextMeshProUGUI>().alpha = textAlpha;


					if (textAlpha >= 1f)
					{
						goPerfectGameBonusTitle.GetComponent<TextMeshProUGUI>().alpha = 0;
						goPerfectGameBonusTitle.SetActive(true);
						goPerfectGameBonusValue.GetComponent<TextMeshProUGUI>().alpha = 0;
						goPerfectGameBonusValue.SetActive(true);
						
					}
					break;
				case 3:
					goPerfectGameBonusTitle.GetComponent<TextMeshProUGUI>().alpha = textAlpha;
					goPerfectGameBonusValue.GetComponent<TextMeshProUGUI>().alpha = textAlpha;

					
					if (textAlpha >= 1f)
					{
						goStarBonusTitle.GetComponent<TextMeshProUGUI>().alpha  = 0;
						goStarBonusTitle.SetActive(true);
						goStarBonusValue.GetComponent<TextMeshProUGUI>().alpha = 0;
						goStarBonusValue.SetActive(true);
						
					}
					break;
				case 4:
					goStarBonusTitle.GetComponent<TextMeshProUGUI>().alpha = textAlpha;
					goStarBonusValue.GetComponent<TextMeshProUGUI>().alpha = textAlpha;

					if (textAlpha >= 1f)
					{
						goDoubleVideoTitle.GetComponent<TextMeshProUGUI>().alpha = 0;
						goDoubleVideoTitle.SetActive(true);
						goDoubleVideoValue.GetComponent<TextMeshProUGUI>().alpha = 0;
						goDoubleVideoValue.SetActive(true);
						
					}
					break;

				case 5:
					goDoubleVideoTitle.GetComponent<TextMeshProUGUI>().alpha = textAlpha;
					goDoubleVideoValue.GetComponent<TextMeshProUGUI>().alpha = textAlpha;

					
					if (textAlpha >= 1f)
					{
						goTotalTitle.GetComponent<TextMeshProUGUI>().alpha = 0;
						goTotalTitle.SetActive(true);
						goTotalValue.GetComponent<TextMeshProUGUI>().alpha = 0;
						goTotalValue.SetActive(true);
						
					}
					break;
				case 6:
					goTotalTitle.GetComponent<TextMeshProUGUI>().alpha = textAlpha;
					goTotalValue.GetComponent<TextMeshProUGUI>().alpha = textAlpha;


					if (textAlpha >= 1f)
					{
						
						// The double button appears only if an ad is ready at this moment. The
						// back button always appears.
						if (FGLEnhance.IsRewardedAdReady("HELPER"))
						{
							goButtonDouble.GetComponent<CanvasGroup>().alpha = 0;
							goButtonDouble.SetActive(true);
						}
						goButtonBackToMenu.GetComponent<CanvasGroup>().alpha = 0;
						goButtonBackToMenu.SetActive(true);
						
					}
					break;
				default:
					goButtonDouble.GetComponent<CanvasGroup>().alpha = textAlpha;
					goButtonBackToMenu.GetComponent<CanvasGroup>().alpha = textAlpha;
					
					break;
				}


			// The step advances on the frame the current stage finishes, and the timer restarts. A
			// tap sounds as each of steps 0 to 6 begins. When the step passes 7 the reveal stops,
			// after nine stages, or about 4.5 seconds from InitWinPanel.
			if (textAlpha >= 1f)
			{
				textFadeStep++;

				textStartTime = Time.time;

				if (textFadeStep < 7)
				{
					model.gameCore.PlaySound(GameCore.SOUND_TAP4);
				}

				if (textFadeStep > 7)
				{
					fadeInText = false;
					
				}
			}
		}

		base.Update();
		
	}

	/// <summary>
	/// Restarts the reveal at step 0, without the half-second pause that InitWinPanel's -1 gives.
	/// </summary>
	private void FadeInComplete()
	{
		goCoinsEarned.GetComponent<TextMeshProUGUI>().alpha = 0;
		goCoinsEarned.SetActive(true);
		

		textStartTime = Time.time;
				textFadeStep = 0;
				fadeInText = true;
		

	}
	public void DoubleIt()
	{
		// The ad is shown only when one is ready. Otherwise the click does nothing.
		if (FGLEnhance.IsRewardedAdReady("HELPER"))
		{
			FGLEnhance.ShowRewardedAd("HELPER", OnRewardGranted, OnRewardDeclined, OnRewardUnavailable);
		}
	}
	private void OnRewardGranted(FGLEnhance.RewardType rewardType, int rewardValue)
	{
        goDoubleVideoValue.GetComponent<TextMeshProUGUI>().SetText("2x");
        // Doubles from originalScore rather than from the already-multiplied model.score, so a
        // total of 1,800 becomes 3,600. Hiding the button afterwards prevents a second reward.
        goTotalValue.GetComponent<TextMeshProUGUI>().SetText((originalScore*GameSettings.MASTERY_MULTIPLIERS[model.currentMastery]*2f).ToString("n0"));

        model.score = Mathf.RoundToInt(originalScore * GameSettings.MASTERY_MULTIPLIERS[model.currentMastery]*2f);
        
        goButtonDouble.SetActive(false);
        model.gameCore.LogCustomEvent("AdView:Rewarded:Complete", 0);
    }
	private void OnRewardDeclined()
	{

		// A declined or unavailable ad also hides the button and leaves the score as InitWinPanel
		// set it.
		goButtonDouble.SetActive(false);

	}
	private void OnRewardUnavailable()
	{
		goButtonDouble.SetActive(false);
		model.gameCore.LogError(GAErrorSeverity.Info, "Reward Unavailable - Win Panel");
	}
}
