// The Unity scenes' part: the loader, main and jigsaw scenes built in code, wired as the scenes in the build would be.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Options
{
	public string Scene, Data, Streaming, Bundles;   // Scene null: the loader, run on to the title
	public bool Debug;   // the debug panels shown from the start, as in a development build

	public const string Usage = "usage: Player [--scene loader|main|jigsaw] [--data DIR] [--streaming DIR] [--bundles URL] [--debug]";

	public static Options Parse(string[] args)
	{
		var o = new Options();
		for (int i = 0; i < args.Length; i++)
		{
			string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value\n" + Usage);
			switch (args[i])
			{
				case "--scene": o.Scene = Next(); break;
				case "--data": o.Data = Next(); break;
				case "--streaming": o.Streaming = Next(); break;
				case "--bundles": o.Bundles = Next(); break;
				case "--debug": o.Debug = true; break;
				default: throw new ArgumentException("unknown option " + args[i] + "\n" + Usage);
			}
		}
		if (o.Scene != null && !new[] { "loader", "main", "jigsaw" }.Contains(o.Scene)) throw new ArgumentException("unknown scene " + o.Scene + "\n" + Usage);
		return o;
	}

	public static string DefaultData => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".hiddenscenes");

	// The repository's src/Assets/StreamingAssets, looked for above the current directory and above the executable.
	public static string DefaultStreaming()
	{
		foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
			{
				var p = Path.Combine(d.FullName, "src", "Assets", "StreamingAssets");
				if (Directory.Exists(p)) return p;
			}
		return Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets", "StreamingAssets");
	}
}

public static class Scenes
{
	public const int Loader = 0, Main = 1, Jigsaw = 2;
	public static Options Options { get; private set; } = new Options();
	// The components whose buttons each canvas shows (for show's list of actions).
	public static readonly Dictionary<GameObject, Component[]> CanvasModels = new Dictionary<GameObject, Component[]>();

	// Resets the engine, sets the folders, registers the scenes and loads the first (no frame is run yet).
	public static void Start(Options o)
	{
		Options = o;
		Host.Reset();
		Application.persistentDataPath = o.Data ?? Options.DefaultData;
		Directory.CreateDirectory(Application.persistentDataPath);
		Application.streamingAssetsPath = o.Streaming ?? Options.DefaultStreaming();
		Host.RegisterScene(Loader, BuildLoader);
		Host.RegisterScene(Main, BuildMain);
		Host.RegisterScene(Jigsaw, BuildJigsaw);
		Host.LoadScene(o.Scene == "jigsaw" ? Jigsaw : o.Scene == "main" ? Main : Loader);
	}

	public static GameCore Core => Object.FindObjectOfType<GameCore>();

	// Runs frames until done() or maxSeconds of simulated time; true if done.
	public static bool RunUntil(Func<bool> done, float maxSeconds = 30f)
	{
		float end = Time.time + maxSeconds;
		while (!done()) { if (Time.time >= end) return false; Host.Step(); }
		return true;
	}

	// From the loader (or the main scene) to the title with its buttons faded in.
	public static bool ToTitle() => RunUntil(() => Core != null && Core.modelTitle.goButtonPlay.activeSelf && Core.modelTitle.goButtonPlay.GetComponent<CanvasGroup>().alpha >= 1f);

	static GameObject Root(string name, bool active = true, params Type[] components) => Wiring.Child(name, null, active, components);

	static Camera MakeCamera(string name, string tag, Vector3 position, float size)
	{
		var cam = Root(name).AddComponent<Camera>();
		cam.tag = tag;
		cam.transform.position = position;
		cam.orthographicSize = size;
		return cam;
	}

	static GameObject Canvas(string name, bool active)
	{
		var go = Root(name, true, typeof(RectTransform), typeof(CanvasGroup), typeof(BasicCanvasFader));
		((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		go.SetActive(active);
		return go;
	}

	// A world sprite with a box collider of its size, for taps.
	static GameObject Tappable(string name, Transform parent, Vector3 localPos, float w, float h)
	{
		var go = Wiring.Child(name, parent, true, typeof(SpriteRenderer), typeof(BoxCollider));
		go.transform.localPosition = localPos;
		go.GetComponent<SpriteRenderer>().sprite = Wiring.MakeSprite(name, w, h);
		go.GetComponent<BoxCollider>().size = new Vector3(w, h, 0.2f);
		return go;
	}

	static T Add<T>(GameObject go) where T : MonoBehaviour
	{
		var c = go.AddComponent<T>();
		Wiring.Wire(c);
		return c;
	}

	static void BuildLoader()
	{
		CanvasModels.Clear();
		Wiring.Singletons.Clear();
		MakeCamera("Main Camera", "MainCamera", new Vector3(0, 0, -10), 5);
		var canvas = Canvas("LoaderCanvas", true);
		var loader = Root("MainSceneLoader").AddComponent<MainSceneLoader>();
		loader.loadingBar = Wiring.Child("loadingBar", canvas.transform, true, typeof(Image));
		loader.loadingBar.GetComponent<Image>().fillAmount = 0;
	}

	static void BuildJigsaw()
	{
		CanvasModels.Clear();
		Wiring.Singletons.Clear();
		MakeCamera("Main Camera", "MainCamera", new Vector3(0, 0, -10), 10);
		var logic = Root("JigsawGameLogic").AddComponent<JigsawGameLogic>();
		logic.transform.position = new Vector3(-logic.ImageWidth / 2, -logic.ImageHeight / 2, 0);
		Wiring.Wire(logic);
	}

	static void BuildMain()
	{
		CanvasModels.Clear();
		Wiring.Singletons.Clear();
		var menuCamera = MakeCamera("MenuCamera", "MainCamera", new Vector3(0, 0, -10), 5);
		var engineCamera = MakeCamera("EngineCamera", "Untagged", new Vector3(0, 0, -10), 5);
		Root("EventSystem", true, typeof(EventSystem));

		// The scripts' objects, each the one its type's fields point at.
		var core = Root("GameCore").AddComponent<GameCore>();
		var config = Root("GameConfig").AddComponent<FairyWonderlandGameConfig>();
		var title = Root("TitleModel").AddComponent<TitleModel>();
		var menu = Root("GameMenuModel").AddComponent<GameMenuModel>();
		var game = Root("HiddenScenesGameLogic").AddComponent<HiddenScenesGameLogic>();
		var classic = Root("ClassicModeModel").AddComponent<ClassicModeModel>();
		var gallery = Root("GalleryModel").AddComponent<GalleryModel>();
		Wiring.Singletons.AddRange(new Component[] { core, config, title, menu, game, classic, gallery });

		// Inspector values read before the code sets them (SaveLoad.Load reads the art set counts before InitConfig).
		config.TOTAL_ART_SETS = 5;
		config.SETS_INCLUDED_IN_GAME = 1;
		if (Options.Bundles != null) core.ASSET_BUNDLE_ROOT = Options.Bundles;

		// Canvases: the title shows at start, the rest fade in when the code asks.
		var titleCanvas = Canvas("TitleCanvas", true);
		var mapCanvas = Canvas("MapCanvas", false);
		var classicCanvas = Canvas("ClassicCanvas", false);
		var galleryCanvas = Canvas("GalleryCanvas", false);
		var gameCanvas = Canvas("GameCanvas", false);
		var shopCanvas = Root("ShopCanvas", false, typeof(RectTransform), typeof(CanvasGroup));
		CanvasModels[titleCanvas] = new Component[] { title, core };
		CanvasModels[mapCanvas] = new Component[] { menu };
		CanvasModels[classicCanvas] = new Component[] { classic };
		CanvasModels[galleryCanvas] = new Component[] { gallery };
		CanvasModels[gameCanvas] = new Component[] { game };
		CanvasModels[shopCanvas] = new Component[0];

		// World: the background picture, the puzzle, the level map, classic and gallery grids, prefabs.
		var background = Root("Background", true, typeof(MeshRenderer));
		var gameHolder = Root("GameHolder", false);
		var engine = Wiring.Child("Engine", gameHolder.transform);
		var prefabs = Host.Prefab(Root("Prefabs"));

		core.cameraMenu = menuCamera;
		core.cameraEngine = engineCamera;
		core.background = title.background = gallery.background = background;
		core.goTitleCanvas = title.goTitleCanvas = titleCanvas;
		core.goMapCanvas = mapCanvas;
		core.goClassicCanvas = classicCanvas;
		core.goGalleryCanvas = galleryCanvas;
		core.goGameCanvas = gameCanvas;
		core.goShopCanvas = shopCanvas;
		core.goGameHolder = gameHolder;
		var sounds = Wiring.Child("Sounds", core.transform);
		core.soundEffects = typeof(GameCore).GetFields().Where(f => f.IsLiteral && f.Name.StartsWith("SOUND_")).OrderBy(f => (int)f.GetValue(null))
			.Select(f => Sound(f.Name.Substring(6).ToLowerInvariant(), sounds.transform, false)).ToArray();

		var music = Wiring.Child("Music", config.transform);
		config.bgMusics = Enumerable.Range(1, 5).Select(i => Sound("Music" + i, music.transform, true)).ToArray();
		BuildMap(config);
		config.goWoodBackground = Root("WoodBackground", false, typeof(SpriteRenderer));
		config.goClassicModeLevelHolder = Root("ClassicLevelHolders", false);
		config.goGalleryLevelHolder = Root("GalleryLevelHolders", false);
		config.goClassicModeLevelHolder.transform.position = config.goGalleryLevelHolder.transform.position = new Vector3(0, 5, 0);
		config.prefabClassicModeLevelHolder = GridHolder<ClassicModeLevelHolder>("ClassicModeLevelHolder", prefabs.transform);
		config.prefabGalleryModeLevelHolder = GridHolder<GalleryItemHolder>("GalleryItemHolder", prefabs.transform);
		config.titleGraphic = Wiring.MakeSprite("TitleGraphic", 6, 2);

		game.engineCamera = engineCamera;
		game.goEngine = engine;
		game.goPuzzle = Wiring.Child("Puzzle", engine.transform);
		foreach (var f in new[] { "paricleCoinFirework", "firework1", "firework2", "firework3", "firework4" })
			typeof(HiddenScenesGameLogic).GetField(f).SetValue(game, Wiring.Child(f, engine.transform, true, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
		game.particlesSelected = Wiring.Child("ParticlesSelected", prefabs.transform, true, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		game.particlesMatched = Wiring.Child("ParticlesMatched", prefabs.transform, true, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		game.prefabTextFader = Wiring.Child("TextFader", prefabs.transform);
		Add<GameTextObject>(game.prefabTextFader).actionText.SetActive(false);

		// Everything else the fields point at, made by the one generic rule, each model's UI under its canvas.
		Wiring.Wire(core);
		Wiring.Wire(config);
		Wiring.Wire(title, titleCanvas.transform);
		Wiring.Wire(menu, mapCanvas.transform);
		Wiring.Wire(game, gameCanvas.transform);
		Wiring.Wire(classic, classicCanvas.transform);
		Wiring.Wire(gallery, galleryCanvas.transform);

		if (Options.Debug) foreach (var panel in new[] { menu.goDebugPanel, game.goDebugPanel, classic.goDebugPanel }) panel.SetActive(true);

		// Texts the scene shows before the code sets them.
		void Text(GameObject go, string text) => go.GetComponent<TMP_Text>().text = text;
		Text(menu.textCurrentMap, "Map 1:");
		foreach (var (coins, diamonds) in new[] { (menu.textCoins, menu.textDiamonds), (classic.textCoins, classic.textDiamonds) }) { Text(coins, "0000000000"); Text(diamonds, "000"); }
		Text(menu.textStars, "000");
		foreach (var f in typeof(HiddenScenesWinPanel).GetFields().Where(f => f.Name.EndsWith("Title") || f.Name == "goCoinsEarned"))
			Text((GameObject)f.GetValue(game.goWinPanel), System.Text.RegularExpressions.Regex.Replace(f.Name.Substring(2).Replace("Title", ""), "(?<=[a-z])(?=[A-Z])", " "));

		// The sliders' On Value Changed lists, as the scene sets them.
		game.goPausePanel.sliderBG.onValueChanged.AddListener(game.goPausePanel.SlideMusic);
		game.goPausePanel.sliderFX.onValueChanged.AddListener(game.goPausePanel.SlideFX);
		menu.goPausePanel.sliderBG.onValueChanged.AddListener(menu.goPausePanel.SlideMusic);
		menu.goPausePanel.sliderFX.onValueChanged.AddListener(menu.goPausePanel.SlideFX);
		classic.goPausePanel.sliderBG.onValueChanged.AddListener(classic.goPausePanel.SlideMusic);
		classic.goPausePanel.sliderFX.onValueChanged.AddListener(classic.goPausePanel.SlideFX);
		core.goShop.sliderDiamonds.onValueChanged.AddListener(core.goShop.SlideDiamonds);
	}

	static AudioSource Sound(string name, Transform parent, bool music)
	{
		var s = Wiring.Child(name, parent).AddComponent<AudioSource>();
		s.clip = AudioClip.Create(name, music ? 44100 * 60 : 22050, 1, 44100, false);
		if (music) { s.loop = true; s.volume = 0; s.Play(); }
		return s;
	}

	// The level map: 5 maps stacked upward, each one screen wide and two high, with 20 level holders on a winding path,
	// a gate at the top of maps 1-4 and a super chest near the top of each; named as BaseGameConfig.InitBase looks for them.
	public const float MapHeight = 20f;
	static void BuildMap(BaseGameConfig config)
	{
		float w = 2 * 5f * Screen.width / Screen.height;
		var holder = config.goMapHolder = Root("MapHolder", false);
		config.goClouds = Root("Clouds", false, typeof(SpriteRenderer));
		config.levelMaps = new GameObject[5];
		string Indexed(string name, int i) => i == 0 ? name : name + " (" + i + ")";
		for (int m = 0; m < 5; m++)
		{
			var map = config.levelMaps[m] = Wiring.Child("LevelMap" + (m + 1), holder.transform, true, typeof(SpriteRenderer));
			map.GetComponent<SpriteRenderer>().sprite = Wiring.MakeSprite("LevelMap" + (m + 1), w, MapHeight);
			map.transform.localPosition = new Vector3(0, m * MapHeight, 0.5f);
			for (int k = 0; k < 20; k++)
			{
				var pos = new Vector3((w / 2 - 0.8f) * Mathf.Sin(k * 0.7f), m * MapHeight - 9.3f + k * 0.85f, 0);
				var lh = Tappable(Indexed("LevelHolderSprite", m * 20 + k), holder.transform, pos, 0.8f, 0.8f);
				for (int s = 1; s <= 5; s++)
				{
					Wiring.Child("Well" + s, lh.transform, true, typeof(SpriteRenderer)).transform.localPosition = new Vector3(-0.5f + s * 0.2f - 0.1f, -0.5f, 0);
					var star = Wiring.Child("Star" + s, lh.transform, true, typeof(SpriteRenderer));
					star.GetComponent<SpriteRenderer>().sprite = Wiring.MakeSprite("Star", 0.15f, 0.15f);
					star.transform.localPosition = new Vector3(-0.5f + s * 0.2f - 0.1f, -0.5f, 0);
				}
				var h = Add<GameMenuLevelHolder>(lh);
				h.goCurrent.transform.localPosition = new Vector3(0, 1.68f, 0);
				h.goCurrent.SetActive(false);
			}
			if (m < 4) Add<MapLock>(Tappable(Indexed("MapLockSprite", m), holder.transform, new Vector3(0, m * MapHeight + MapHeight / 2, 0), 2.5f, 0.8f));
			Add<SuperChest>(Tappable(Indexed("SuperChestSprite", m), holder.transform, new Vector3(-w / 2 + 1f, m * MapHeight + 8.2f, 0), 0.9f, 0.9f));
		}
	}

	// The classic and gallery grid prefabs: a tappable sprite the size BaseGameConfig lays out 4 to a row.
	static GameObject GridHolder<T>(string name, Transform prefabs) where T : MonoBehaviour
	{
		var go = Tappable(name, prefabs, Vector3.zero, 2.3f, 2.3f);
		Add<T>(go);
		return go;
	}
}
