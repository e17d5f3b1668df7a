/*
 * Manages the out-of-hints panel: the get-hints button plays a "HELPER" rewarded ad if one is
 * ready, and a granted reward refills hints and closes the panel. If no ad is ready, or the ad is
 * declined or unavailable, the button is hidden instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOutOfHintsPanel : BasicCanvasFader
{
    public HiddenScenesGameLogic model;
    public GameObject goButtonGetHints;    

    public void ClickGetHints()
    {
        if (FGLEnhance.IsRewardedAdReady("HELPER"))
        {
            FGLEnhance.ShowRewardedAd("HELPER", OnRewardGranted, OnRewardDeclined, OnRewardUnavailable);
        }
        else
        {
            goButtonGetHints.SetActive(false);
        }
    }

    private void OnRewardGranted(FGLEnhance.RewardType rewardType, int rewardValue)
    {
        this.model.ReplenishHints();
        // This is the same model call that ClickContinue makes, so a reward leaves the panel the
        // same way continuing does.
        this.model.ClickCloseOutOfHints();
    }

    private void OnRewardDeclined()
    {
        goButtonGetHints.SetActive(false);
    }

    private void OnRewardUnavailable()
    {
        goButtonGetHints.SetActive(false);
    }

    public void ClickContinue()
    {
        model.ClickCloseOutOfHints();
    }
}
