// Stand-in for FGL Enhance in-app billing (Enhance.Purchases): the billing service answers unpaid, so AttemptPurchase calls its failure callback.
// The one exception is for tests: a test that sets Enhance.Purchases.TestPaid = true itself gets its purchases paid. No player path, setting
// or start option sets it, and Host.Reset clears it. Consume succeeds only for a product bought and not yet consumed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Enhance {
	public static class Purchases {
		public static bool TestPaid;
		static readonly HashSet<string> owned = new HashSet<string>();
		static Purchases() { Host.OnReset += () => { TestPaid = false; owned.Clear(); }; }

		public static bool IsSupported() => true;
		public static void AttemptPurchase(string sku, Action onPurchaseSuccess, Action onPurchaseFailed) {
			if (!TestPaid) { Debug.Log("Enhance.Purchases: " + sku + " not paid"); onPurchaseFailed(); return; }
			Debug.Log("Enhance.Purchases: " + sku + " paid (test)");
			owned.Add(sku);
			onPurchaseSuccess();
		}
		public static void Consume(string sku, Action onConsumeSuccess, Action onConsumeFailed) {
			bool ok = owned.Remove(sku);
			Debug.Log("Enhance.Purchases: consume " + sku + (ok ? "" : " failed: not owned"));
			if (ok) onConsumeSuccess(); else onConsumeFailed();
		}
	}
}
