/*
 * Drives the game from the loader scene to the title on a fresh save, checking the loading bar,
 * the title and the first stored save, then restarts with today's daily reward taken to check the
 * chest countdown.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class StartTests : GameTest
{
	[Fact]
	public void StartReachesTheTitle()
	{
		Start(scene: "loader");
		var bar = Object.FindObjectOfType<MainSceneLoader>().loadingBar.GetComponent<Image>();
		Run("wait 1");
		Assert.InRange(bar.fillAmount, 0.1f, 0.5f);
		float last = 0;
		// RunUntil steps until Core exists; the fill kept from the last frame without it must be
		// full.
		Assert.True(Scenes.RunUntil(() => { if (Core == null) last = bar.fillAmount; return Core != null; }));
		Assert.Equal(1f, last);
		Assert.True(Scenes.ToTitle());
		Assert.Equal(GameSettings.GAME_STATE_MAIN_MENU, Core.gameState);
		var title = Core.modelTitle;
		Assert.Equal(-200f, title.goTitle.GetComponent<Image>().rectTransform.anchoredPosition.y);
		Assert.Equal((true, false), (title.goChestAvailable.activeSelf, title.goChestUnavailable.activeSelf));
		Assert.Equal("11", Core.background.GetComponent<Renderer>().sharedMaterial.mainTexture.name);
		var saved = JsonUtility.FromJson<GamePersistence>(PlayerPrefs.GetString("GameSave"));
		Assert.Equal((100, false, true, true), (saved.levels.Length, saved.levels[0].locked, saved.levels[1].locked, saved.firstSession));
		// Marking today's reward as taken and saving makes the restart show the chest as
		// unavailable, with a countdown in hours and minutes.
		Save.lastDailyReward = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
		SaveLoad.Save();
		Start();
		title = Core.modelTitle;
		Assert.False(Save.firstSession);
		Assert.Equal((false, true), (title.goChestAvailable.activeSelf, title.goChestUnavailable.activeSelf));
		Assert.Matches(@"^Available in: \d{1,2}:\d\d$", title.goUnavailableTextDetails.GetComponent<TMP_Text>().text);
		Assert.Equal("False", Run("press GameSettings.IsPointerOverUIObject").Trim());   // a static helper's plain result, as it is
	}
}
