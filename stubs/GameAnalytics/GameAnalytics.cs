// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): each event is logged with Debug.Log instead of being sent.
using UnityEngine;

namespace GameAnalyticsSDK {
	/// <summary>
	/// The SDK's enums also have Undefined, Fail, Debug and Critical, which are missing here.
	/// </summary>
	public enum GAResourceFlowType { Source = 1, Sink = 2 }
	public enum GAProgressionStatus { Start = 1, Complete = 2 }
	public enum GAErrorSeverity { Info = 2, Warning = 3, Error = 4 }

	public static class GameAnalytics {
		static void Log(string e) => Debug.Log("GameAnalytics: " + e);
		public static void NewDesignEvent(string eventName) => Log("design " + eventName);
		public static void NewDesignEvent(string eventName, float eventValue) => Log("design " + eventName + " = " + eventValue);
		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) =>
			Log("resource " + flowType + " " + amount + " " + currency + " (" + itemType + ":" + itemId + ")");
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03) =>
			Log("progression " + status + " " + progression01 + ":" + progression02 + ":" + progression03);
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03, int score) =>
			Log("progression " + status + " " + progression01 + ":" + progression02 + ":" + progression03 + " score " + score);
		public static void NewErrorEvent(GAErrorSeverity severity, string message) => Log("error " + severity + " " + message);
		/// <summary>
		/// The receipt and signature are dropped here; the SDK sends them for Google Play receipt
		/// validation.
		/// </summary>
		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) =>
			Log("business " + amount + " " + currency + " (" + itemType + ":" + itemId + ", cart " + cartType + ")");
	}
}
