// Stand-in for FGL Enhance ads (FGLEnhance): rewarded ads are always ready and grant their reward when shown; interstitials and the offerwall are logged;
// the offerwall's currency callback is kept, and the host fires it with FGLEnhance.ReceiveCurrency(amount) (as when a player completes an offer).
using System;
using UnityEngine;

public static class FGLEnhance {
	public enum RewardType { ITEM, COINS }
	public delegate void RewardGranted(RewardType rewardType, int rewardValue);

	static Action<int> currencyCallback;
	static FGLEnhance() { Host.OnReset += () => currencyCallback = null; }

	public static bool IsRewardedAdReady(string placement) => true;
	public static void ShowRewardedAd(string placement, RewardGranted onRewardGranted, Action onRewardDeclined, Action onRewardUnavailable) {
		Debug.Log("FGLEnhance: rewarded ad shown (" + placement + "), reward granted");
		onRewardGranted(RewardType.ITEM, 1);
	}
	public static void ShowInterstitialAd(string placement) => Debug.Log("FGLEnhance: interstitial ad shown (" + placement + ")");
	public static void ShowOfferwall() => Debug.Log("FGLEnhance: offerwall shown");
	public static void SetReceivedCurrencyCallback(Action<int> callback) => currencyCallback = callback;
	public static void ReceiveCurrency(int amount) {
		Debug.Log("FGLEnhance: offerwall currency received: " + amount);
		currencyCallback?.Invoke(amount);
	}
}
