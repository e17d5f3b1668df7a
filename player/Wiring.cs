// The Unity inspector's part: one generic rule makes and wires what a script's public fields point at, as the scene would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Stands in for the Unity inspector by filling a component's public fields with made or shared
/// objects. Wire takes each unset public instance field to Make, which first builds the parent
/// panel named in the Nest table, sizes arrays from ArraySizes, and hands each element to MakeOne.
/// MakeOne returns, in order: an instance in Singletons of the field's type, a placeholder sprite
/// or material, a GameObject with the components of the first Rules pattern matching
/// "DeclaringType.field", or a new child carrying the field's component type. MonoBehaviours made
/// this way are wired in turn, to a bounded depth. Singletons must be filled before Wire runs for
/// back references to resolve.
/// </summary>
public static class Wiring
{
	// Scene-wide components that a field of their type points at (GameCore, the models, the config, the loader...).
	public static readonly List<Component> Singletons = new List<Component>();

	// Components a GameObject field gets, by "DeclaringType.field" (first match wins); every UI object also gets a RectTransform.
	static readonly (Regex key, Type[] add)[] Rules = {
		(R(@"^TitleModel\.(goTitle|goLogo)$|goCongratsPanel|loadingBar|RewardCoinsImage|\.stars$|\.star\d$"), T(typeof(Image))),
		(R(@"Detail\.levelImage$|goLevelImageSmall"), T(typeof(RawImage))),
		(R(@"^(SuperChest|MapLock|GameTextObject)\.\w*[Tt]ext"), T(typeof(TextMeshPro))),
		(R(@"^(GameMenuLevelHolder|ClassicModeLevelHolder|GalleryItemHolder|MapLock|SuperChest)\."), T(typeof(SpriteRenderer))),
		(R(@"[Tt]ext|Title$|Value$|goSubtitle|goCoinsEarned"), T(typeof(TextMeshProUGUI))),
		(R(@"^HiddenScenesGameLogic\.buttonPlay$"), T(typeof(Image), typeof(Button), typeof(CanvasGroup), typeof(BasicCanvasFader))),
		(R(@"goContinuePanel"), T(typeof(CanvasGroup), typeof(BasicCanvasFader))),
		(R(@"goTutorialPanel"), T(typeof(CanvasGroup), typeof(HiddenScenesTutorialPanel))),
		(R(@"^GameDailyChest\.goChest$"), T(typeof(Image), typeof(Button))),
		(R(@"\.(button|goButton)|Button$"), T(typeof(Image), typeof(Button), typeof(CanvasGroup))),
		(R(@"[Pp]anel"), T(typeof(CanvasGroup))),
	};

	// Objects the scene keeps inactive until the code shows them (besides every BasicCanvasFader panel).
	static readonly Regex StartInactive = R(@"\.(goDebugPanel|goFadePanel|goCongratsPanel|buttonGallery|buttonShop|buttonFacebook|goLogo|goChestPanel|goButtonPlay|goButtonClassicMode|goButtonFacebookLogin|resultsPanel|goRays|panels)$");

	// Array fields the code indexes without sizing them itself.
	static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int> {
		["HiddenScenesTutorialPanel.panels"] = 13, ["HiddenScenesGameLogic.stars"] = 5, ["JigsawGameLogic.PieceMaterials"] = 3,
	};

	// "Owner parent: children": where a panel's parts sit in the scene's hierarchy (the rest sit directly under their owner).
	static readonly Dictionary<string, string> Nest = ParseNest(@"
GameLevelDetail panelPurchase: buttonUnlockCoins textUnlockCoins buttonUnlockVideo textUnlockVideo buttonUnlockDiamonds textUnlockDiamonds
GameLevelDetail panelPlay: star1 star2 star3 star4 star5 levelImage buttonPlaySwap buttonPlayLarge buttonPlayInsane buttonPlayFlip buttonPlayRotate buttonSaveToGallery textGallerySave textInGallery
GameLevelDetail panelNoCoins: textCostLarge
ClassicModeLevelDetail panelPurchase: buttonUnlockCoins textUnlockCoins buttonUnlockVideo textUnlockVideo buttonUnlockDiamonds textUnlockDiamonds
ClassicModeLevelDetail panelPlay: levelImage buttonSaveToGallery textGallerySave textInGallery
ClassicModeLevelDetail panelNoCoins: textCostLarge
ClassicModeLevelDetail panelDownload: subPanelDownload subPanelDownloading
ClassicModeLevelDetail subPanelDownloading: sliderProgress
GameDailyChest panelReward: goRewardCoinsText goRewardCoinsImage
MapNotLoadedPanel progressPanel: sliderProgress
MapLockedPanel lockedPanel: textLocked
SuperChestPanel lockedPanel: textLocked
PurchaseResultPanel successPanel: goResultText
GameShopPanel panelCoins: sliderDiamonds textDiamonds textCoins
GameShopPanel panelDiamonds: offerButton
GalleryModel goNotSavedPanel: goLevelImageSmall buttonSaveToGallery textSaveToGallery
GalleryModel bottomPanel: buttonLeft buttonRight textCurrentImage
ClassicModeModel panelModeSelection: modeSwap modeSwapText modeFlip modeFlipText modeRotate modeRotateText
ClassicModeModel panelSizeSelection: sizeSmall sizeSmallText sizeMedium sizeMediumText sizeLarge sizeLargeText
ClassicModeModel goBannerPanel: textStep
ClassicModeModel goDebugPanel: textFPS textGameState
GameMenuModel goDebugPanel: textFPS textGameState
HiddenScenesGameLogic goDebugPanel: goDebugLevelText textFPS textGameState
HiddenScenesGameLogic goTopPanel: stars hintText coinsText
TitleModel goChestPanel: goChestAvailable goChestUnavailable
TitleModel goChestUnavailable: goUnavailableTextDetails
SuperChest progressPanel: goProgressInner chestText
SuperChest resultsPanel: coinsText diamondsText coin diamond
MapLock progressPanel: goProgressInner lockText
GameMenuLevelHolder levelImagePanel: levelImage
ClassicModeLevelHolder levelImagePanel: levelImage
GameCore goShopCanvas: goShop goPurchaseResultPanel");

	// "Type.Method [arg] <- button": the button (a field of Type, or Owner.field) through which a method is pressed, where the game's code hides or disables it.
	public static readonly (string method, string arg, string button)[] Buttons = ParseButtons(@"
GameLevelDetail.ClickUnlockCoins <- buttonUnlockCoins
GameLevelDetail.ClickUnlockHalfPrice <- buttonUnlockVideo
GameLevelDetail.ClickUnlockDiamonds <- buttonUnlockDiamonds
GameLevelDetail.ClickPlay 1 <- buttonPlaySwap
GameLevelDetail.ClickPlay 2 <- buttonPlayLarge
GameLevelDetail.ClickPlay 3 <- buttonPlayInsane
GameLevelDetail.ClickPlay 4 <- buttonPlayFlip
GameLevelDetail.ClickPlay 5 <- buttonPlayRotate
GameLevelDetail.ClickSaveToGallery <- buttonSaveToGallery
ClassicModeLevelDetail.ClickUnlockCoins <- buttonUnlockCoins
ClassicModeLevelDetail.ClickUnlockHalfPrice <- buttonUnlockVideo
ClassicModeLevelDetail.ClickUnlockDiamonds <- buttonUnlockDiamonds
ClassicModeLevelDetail.ClickSaveToGallery <- buttonSaveToGallery
GalleryModel.ClickSaveToGallery <- buttonSaveToGallery
GalleryModel.ClickLeft <- buttonLeft
GalleryModel.ClickRight <- buttonRight
GameDailyChest.ClickOpenChest <- goChest
HiddenScenesGameLogic.PlayClicked <- buttonPlay
HiddenScenesGameLogic.ContinueWin <- goContinuePanel
HiddenScenesGameLogic.BackToMap <- goWinPanel
GameMenuModel.ClickGallery <- buttonGallery
GameMenuModel.ClickOpenShop <- buttonShop
GameMenuModel.ClickLike <- buttonFacebook
TitleModel.ClickPlay <- goButtonPlay
GameCore.ClickClassicMode <- TitleModel.goButtonClassicMode
GameMenuModel.DebugThing <- goDebugPanel
ClassicModeModel.DebugThing <- goDebugPanel
HiddenScenesGameLogic.DebugThing <- goDebugPanel");

	/// <summary>
	/// Each spec line splits at " &lt;- "; the left part splits on spaces into method and an
	/// optional argument. For example "GameLevelDetail.ClickPlay 1 &lt;- buttonPlaySwap" gives
	/// ("GameLevelDetail.ClickPlay", "1", "buttonPlaySwap"), and a line without an argument gives
	/// null for it. Empty entries are dropped, so the verbatim string's leading newline adds no
	/// row.
	/// </summary>
	static (string, string, string)[] ParseButtons(string spec) => spec.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line =>
	{
		var (press, button) = (line.Split(" <- ")[0].Split(' '), line.Split(" <- ")[1]);
		return (press[0], press.Length > 1 ? press[1] : null, button);
	}).ToArray();
	/// <summary>
	/// Compiled once, since the tables are static and every wired field's key is tested against
	/// them.
	/// </summary>
	static Regex R(string s) => new Regex(s, RegexOptions.Compiled);
	/// <summary>
	/// Only lets the Rules table list its component types inline.
	/// </summary>
	static Type[] T(params Type[] t) => t;
	static Dictionary<string, string> ParseNest(string spec)
	{
		var d = new Dictionary<string, string>();
		foreach (var line in spec.Split('\n', StringSplitOptions.RemoveEmptyEntries))
		{
			// head[0] is the owner type and head[1] the parent field; the children after the colon
			// become keys like "GalleryModel.buttonLeft" mapped to "bottomPanel". A key repeated
			// on a later line is overwritten.
			var (head, kids) = (line.Split(':')[0].Split(' '), line.Split(':')[1].Split(' ', StringSplitOptions.RemoveEmptyEntries));
			foreach (var k in kids) d[head[0] + "." + k] = head[1];
		}
		return d;
	}

	// A new object under a parent; under a UI object (RectTransform) it is UI too.
	public static GameObject Child(string name, Transform parent, bool active = true, params Type[] components)
	{
		var go = new GameObject(name);
		// Added before parenting, so the object is UI from the start and keeps a RectTransform
		// layout under a canvas.
		if (parent is RectTransform) go.AddComponent<RectTransform>();
		// worldPositionStays false keeps the new object at its parent's origin rather than at the
		// world origin.
		go.transform.SetParent(parent, false);
		foreach (var t in components) go.AddComponent(t);
		go.SetActive(active);
		return go;
	}

	// A blank placeholder sprite of the given size in world units (100 pixels a unit, pixels never allocated).
	public static Sprite MakeSprite(string name, float w = 1, float h = 1)
	{
		// Size in pixels is world units times 100, at least 1: 0.15 gives 15 px and 2.3 gives 230
		// px. With the centre pivot and Sprite.Create's default 100 pixels a unit, the sprite
		// spans w by h in the world.
		var tex = new Texture2D(Mathf.Max(1, Mathf.RoundToInt(w * 100)), Mathf.Max(1, Mathf.RoundToInt(h * 100))) { name = name };
		var s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	// Fills every unset public field of c: singletons for back references, new child objects with the components
	// that the code looks up for the rest, recursing into new components to a bounded depth.
	public static void Wire(Component c, Transform under = null, int depth = 0)
	{
		foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Fields declared in Unity's own assembly, and fields marked NonSerialized or
			// HideInInspector, are never set in a scene, so they are left for the code.
			if (f.DeclaringType.Assembly == typeof(Object).Assembly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(HideInInspector))) continue;
			// Fields already assigned, such as those BuildMain sets before calling Wire, are kept.
			if (!IsUnset(f.GetValue(c))) continue;
			var v = Make(c, f, under ?? c.transform, depth);
			// A null from Make (an unsized array or a type that is not made) leaves the field as
			// it was.
			if (v != null) f.SetValue(c, v);
		}
	}

	/// <summary>
	/// Unity's overloaded == counts a destroyed object as null. A boxed value type is never null,
	/// so int, float and bool fields are never filled.
	/// </summary>
	static bool IsUnset(object v) => v is Object o ? o == null : v == null;

	static object Make(Component owner, FieldInfo f, Transform under, int depth)
	{
		// The key uses the declaring type, so an inherited field is matched in Rules, Nest and
		// ArraySizes under its base class's name.
		string key = f.DeclaringType.Name + "." + f.Name;
		if (Nest.TryGetValue(key, out var parentField))
		{
			var pf = owner.GetType().GetField(parentField);
			// The parent field goes through Make itself, so its own Nest entry applies first:
			// TitleModel.goUnavailableTextDetails lands under goChestUnavailable, which lands
			// under goChestPanel.
			if (IsUnset(pf.GetValue(owner))) pf.SetValue(owner, Make(owner, pf, under, depth));
			// If the parent field does not hold a GameObject, the child stays under the original
			// parent.
			under = pf.GetValue(owner) is GameObject pg ? pg.transform : under;
		}
		var t = f.FieldType;
		if (!t.IsArray) return MakeOne(t, f.Name, key, under, depth);
		// Arrays not listed in ArraySizes are left unset for the code to fill.
		if (!ArraySizes.TryGetValue(key, out int n)) return null;
		var arr = Array.CreateInstance(t.GetElementType(), n);
		// TrimEnd removes every trailing s, so "stars" gives elements star1 to star5 and "panels"
		// gives panel1 to panel13. Each element still uses the array's key for Rules, so
		// HiddenScenesGameLogic.stars matches the "\.stars$" rule and each star gets an Image.
		string stem = f.Name.TrimEnd('s');
		for (int i = 0; i < n; i++) arr.SetValue(MakeOne(t.GetElementType(), stem + (i + 1), key, under, depth), i);
		return arr;
	}

	static object MakeOne(Type t, string name, string key, Transform under, int depth)
	{
		// The first singleton assignable to the field's type wins, so the order of Singletons
		// decides which one a field typed as a base class receives.
		var single = Singletons.FirstOrDefault(s => s != null && t.IsInstanceOfType(s));
		if (single != null) return single;
		if (t == typeof(Sprite)) return MakeSprite(name);
		if (t == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
		if (t == typeof(GameObject))
		{
			// The first matching rule wins, so order matters: GameTextObject.actionText gets a
			// world TextMeshPro from the third rule before the general text rule can give it
			// TextMeshProUGUI. A key that matches nothing gets a bare object.
			var types = Rules.FirstOrDefault(r => r.key.IsMatch(key)).add ?? Type.EmptyTypes;
			var go = Child(name, under, true, types);
			// Behaviours added by a rule, such as BasicCanvasFader or HiddenScenesTutorialPanel,
			// get their own fields wired at this depth.
			foreach (var b in go.GetComponents<MonoBehaviour>()) Prepare(b, depth);
			// Deactivated only after wiring, so the children made beneath it keep their own active
			// state.
			if (StartInactive.IsMatch(key) || go.GetComponent<BasicCanvasFader>() != null) go.SetActive(false);
			return go;
		}
		// Strings and other non-components, abstract types, Camera and Transform return null and
		// are left alone.
		if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Camera) || t == typeof(Transform)) return null;
		var obj = Child(name, under);
		var comp = obj.AddComponent(t);
		// A fader gets the CanvasGroup it fades and starts hidden, like GameObject fields that
		// carry one.
		if (comp is BasicCanvasFader) { obj.AddComponent<CanvasGroup>(); obj.SetActive(false); }
		if (comp is MonoBehaviour mb) Prepare(mb, depth);
		return comp;
	}

	static void Prepare(MonoBehaviour b, int depth)
	{
		if (b is BasicCanvasFader && b.GetComponent<CanvasGroup>() == null) b.gameObject.AddComponent<CanvasGroup>();
		// A top-level Wire call is depth 0, so behaviours nested up to three levels are wired and
		// deeper ones are left unset. Unity's own component types are never walked.
		if (depth < 3 && b.GetType().Assembly != typeof(Object).Assembly) Wire(b, null, depth + 1);
	}
}
