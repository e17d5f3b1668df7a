/*
 * Runs the daily chest screen: a tap shakes the chest in a coroutine, and Update sees the shake
 * end and grants the reward once. The shaking and wasShaking flags are the only link between the
 * coroutine and the reward step. The reward is random coins scaled by the number of unlocked
 * levels, stored in GamePersistence with the day's date and saved.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using TMPro;
using GameAnalyticsSDK;

public class GameDailyChest : BasicCanvasFader {
	
	public GameMenuModel model;
	public GameObject goChest;
	public GameObject goRewardCoinsText;
	public GameObject goRewardCoinsImage;
	public GameObject panelWaiting;
	public GameObject panelExplanation;
	public GameObject panelReward;
	public GameObject goRays;
	public Sprite chestClosed;
	public Sprite chestOpen;
	public ParticleSystem particlesPop;
	/// <summary>
	/// shaking is true while a shake coroutine runs; wasShaking stays true after it ends until
	/// ShowTheReward consumes it, so together they mark the frame the shake finished.
	/// </summary>
	bool shaking = false;
	bool wasShaking = false;
	
	
	/// <summary>
	/// Call before showing: closes the chest, clears both flags, re-enables the button, then shows
	/// the explanation panel when lastDailyReward is 0 (no chest opened yet) or the waiting panel
	/// otherwise.
	/// </summary>
	public void InitDailyChest() {
		panelWaiting.SetActive(false);
		panelExplanation.SetActive(false);
		panelReward.SetActive(false);
		goRays.SetActive(false);
		goChest.GetComponent<Image>().sprite = chestClosed;
		shaking = false;
		wasShaking = false;
		goChest.GetComponent<Button>().interactable = true;
		
		//Have we received a reward?
		if (GamePersistence.current.lastDailyReward == 0) {
			//explanation of daily chest
			panelExplanation.SetActive(true);
		} else {
			//wait for next chest
			panelWaiting.SetActive(true);
		}
		
		goChest.GetComponent<Button>().interactable = true;
		
	}
	
	
	protected override void Update() {
		// Fires once per shake, because ShowTheReward clears wasShaking.
		if (wasShaking && !shaking) ShowTheReward();
		base.Update();
	}
	
	
	public void ClickBackToGame() {
		model.CloseDailyChest();
	}
	
	
	public void ClickOpenChest() {
		model.gameCore.PlaySound(GameCore.SOUND_TAP2);
		// Shakes about 1 second at full strength, then 1 second fading out; the 3.0 total only
		// bounds the outer loop, since decreasePoint 1.0 is reached first.
		ShakeGameObject(goChest, 3.0f, 1.0f, true);
		panelWaiting.SetActive(false);
		panelExplanation.SetActive(false);
		goChest.GetComponent<Button>().interactable = false;
	}
 	
	
	void ShowTheReward() {
		wasShaking = false;
		particlesPop.Play();
		goChest.GetComponent<Image>().sprite = chestOpen;
		goRays.SetActive(true);
		
		
		//Calculate Reward
		int rewardCoins = 0;
		int unlocked = 0;
		foreach (Level l in GamePersistence.current.levels) {
			if (l.locked == false) unlocked++;
		}
		
		// With 3 unlocked levels this is 10000 * 2 = 20000; with exactly one unlocked the product
		// is 0 and is raised to 10000.
		int levelMultiplier = 10000 * (unlocked - 1);
		if (levelMultiplier == 0) levelMultiplier = 10000;
		// The integer Range overload excludes its upper bound, so 20000 gives 20000 to 59999, and
		// halving gives about 10000 to 30000 coins.
		rewardCoins = Mathf.RoundToInt(UnityEngine.Random.Range(levelMultiplier, levelMultiplier * 3));
		rewardCoins = Mathf.RoundToInt((float)rewardCoins * 0.5f);
		
		
		model.gameCore.LogResource(GAResourceFlowType.Source, "reward", "dailyChest", rewardCoins, "coins");
 		
		//Update out model
		GamePersistence.current.totalCoins += rewardCoins;
		// Stores today's date as an eight-digit year-month-day number; any non-zero value makes
		// InitDailyChest show the waiting panel next time.
		GamePersistence.current.lastDailyReward = int.Parse(System.DateTime.Now.ToString("yyyyMMdd"));
		SaveLoad.Save();
		model.UpdateCoinDisplay(true, true);
		model.DailyChestReceived();
		
		
		//Display the messages
		goRewardCoinsText.GetComponent<TextMeshProUGUI>().SetText(rewardCoins.ToString("n0"));
		
		//Toggle the panels
		panelWaiting.SetActive(false);
		panelExplanation.SetActive(false);
		panelReward.SetActive(true);
	}
	

	#region Utility
	IEnumerator ShakeGameObjectCOR(GameObject objectToShake, float totalShakeDuration, float decreasePoint, Boolean objectIs2D = false)
	{
		if (decreasePoint >= totalShakeDuration) {
			 Debug.LogError("decreasePoint must be less than totalShakeDuration...Exiting");
			 yield break;
		}
		Transform objTransform = objectToShake.transform;
		Vector3 defaultPos = objTransform.position;
		Quaternion defaultRot = objTransform.rotation;
		float counter = 0;
		while (counter < totalShakeDuration) {
			counter += Time.deltaTime;
			float decreaseSpeed = .1f;
			float decreaseAngle = 4;
			if (objectIs2D) { //For Shaking 2D object
				var shakePos = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
				shakePos.z = defaultPos.z;
				objTransform.position = shakePos;
				objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-4f, 4f), new Vector3(0, 0, 1));
			} else { //For Shaking 3D Object
				objTransform.position = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
				objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-4f, 4f), new Vector3(1, 1, 1));
			}
			yield return null;
			
			// After decreasePoint seconds the counter restarts and the inner loop lerps jitter
			// from 0.1 and angle from 4 down to 0 over another decreasePoint seconds; break then
			// ends the whole shake.
			if (counter >= decreasePoint) { // To decrease the shake gradually
				counter = 0;
				while (counter <= decreasePoint) {
					counter += Time.deltaTime;
					decreaseSpeed = Mathf.Lerp(.1f, 0.0f, counter / decreasePoint);
					decreaseAngle = Mathf.Lerp(4.0f, 0.0f, counter / decreasePoint);
					if (objectIs2D) { //For Shaking 2D object
						var shakePos = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
						shakePos.z = defaultPos.z;
						objTransform.position = shakePos;
						objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-decreaseAngle, decreaseAngle), new Vector3(0, 0, 1));
					} else { //For Shaking 3D Object
						objTransform.position = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
						objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-decreaseAngle, decreaseAngle), new Vector3(1, 1, 1));
					}
					yield return null;
				}
				break;
			}
		}
		objTransform.position = defaultPos;
		objTransform.rotation = defaultRot;
		// Clearing shaking here is what lets Update call ShowTheReward.
		shaking = false;
	}
	
	
	void ShakeGameObject(GameObject objectToShake, float shakeDuration, float decreasePoint, Boolean objectIs2D = false) 
	{
		if (shaking == true) return;
		shaking = true;
		wasShaking = true;
		StartCoroutine(ShakeGameObjectCOR(objectToShake, shakeDuration, decreasePoint, objectIs2D));
	}
	#endregion

 


}
