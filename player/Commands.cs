// The player's commands: a user's touches, keys and buttons, and what the screen shows, over the scenes of Scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each Run clears one shared output buffer, and everything written meanwhile, both command output
/// and the lines routed through Host.Log, lands in that buffer and is also passed to echo.
/// </summary>
public class Commands
{
	/// <summary>
	/// Printed as-is by help; the switch in Run is what dispatches, so a new command needs a case
	/// there as well as a line here.
	/// </summary>
	public const string Help = @"commands (screen coordinates in pixels, origin bottom-left):
  wait S                     run S seconds of frames
  tap X Y | tap NAME[#N]     touch and release at a point, or on the active object of that name (N-th of that name)
  drag X1 Y1 X2 Y2 [S]       touch at one point, move to the other over S seconds (default 0.3), release
  key escape                 the Android back key
  press Type.Method [arg]    what a UI button does: call that method on the active component of that type
  slide NAME VALUE           move the active slider of that name
  offerwall N                the offerwall reports N diamonds earned
  draw N                     (jigsaw scene) draw piece N's outline into a texture and as debug lines
  show | show NAME[#N]       what is on screen | one object, its components and their public fields
  save [json]                the saved game
  help";

	readonly StringBuilder output = new StringBuilder();
	readonly Action<string> echo;
	/// <summary>
	/// Parsing and formatting use the invariant culture, so "0.5" reads and prints the same
	/// whatever the machine's locale.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	// Debug.Log output and command output go to echo as they come, and Run returns them too.
	public Commands(Action<string> echo = null)
	{
		this.echo = echo;
		// Routes the host's log lines into Write, so game logs raised while a command runs come
		// back in that command's result.
		Host.Log = Write;
	}

	/// <summary>
	/// Lines reach echo as soon as they are written, not only when Run returns, so a long wait
	/// shows its logs as they happen.
	/// </summary>
	void Write(string line) { output.AppendLine(line); echo?.Invoke(line); }

	// Runs one command line; returns everything printed meanwhile (logs included).
	public string Run(string line)
	{
		output.Clear();
		line = line.Trim();
		// A blank line or a line starting with # runs no frames and returns an empty string.
		if (line.Length == 0 || line.StartsWith("#")) return "";
		// RemoveEmptyEntries lets words be separated by several spaces; the line is non-empty
		// here, so a[0] always exists.
		var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// The text after the command word, kept whole for arguments that may contain spaces, such
		// as object names.
		string rest = line.Substring(a[0].Length).Trim();
		try
		{
			switch (a[0])
			{
				case "wait": Host.Run(F(a[1])); break;
				// Only exactly two numeric words make a point: "tap 120 340" taps that pixel,
				// while "tap Play Button" or "tap 5" look up an object by name.
				case "tap": if (a.Length == 3 && IsNum(a[1]) && IsNum(a[2])) Tap(new Vector3(F(a[1]), F(a[2]))); else TapObject(rest); break;
				case "drag": Drag(new Vector3(F(a[1]), F(a[2])), new Vector3(F(a[3]), F(a[4])), a.Length > 5 ? F(a[5]) : 0.3f); break;
				case "key":
					if (a[1] != "escape" && a[1] != "back") throw new ArgumentException("only the escape (back) key is read by the game");
					// The key is held for one frame and released on the next, so the frame that
					// reads it sees it down and then up.
					Input.SetKey(KeyCode.Escape, true); Host.Step(); Input.SetKey(KeyCode.Escape, false); Host.Step(); break;
				// Every word after Type.Method is joined back into a single argument.
				case "press": Press(a[1], a.Length > 2 ? string.Join(" ", a.Skip(2)) : null); break;
				// The last word is the value and the words between form the name: "slide Music
				// Slider 0.5" moves "Music Slider" to 0.5.
				case "slide": Slide(string.Join(" ", a.Skip(1).Take(a.Length - 2)), F(a[a.Length - 1])); break;
				case "draw": Draw(int.Parse(a[1])); break;
				case "offerwall": FGLEnhance.ReceiveCurrency(int.Parse(a[1])); Host.Step(); break;
				case "show": if (rest.Length == 0) Show(); else ShowObject(rest); break;
				case "save": Save(rest == "json"); break;
				case "help": Write(Help); break;
				default: Write("unknown command: " + a[0] + " (try help)"); break;
			}
		}
		catch (Exception e)
		{
			// A missing argument shows up as an index past the end of a; format and argument
			// errors print only their message, and anything else prints in full.
			Write("error: " + (e is IndexOutOfRangeException ? "missing argument" : e is FormatException || e is ArgumentException ? e.Message : e.ToString()));
		}
		return output.ToString();
	}

	static bool IsNum(string s) => float.TryParse(s, NumberStyles.Float, Inv, out _);
	static float F(string s) => float.Parse(s, NumberStyles.Float, Inv);

	// ---- input ----

	static void Tap(Vector3 p)
	{
		// A tap takes two frames: pressed at p on the first, released at p on the second.
		Input.SetMouse(p, true); Host.Step();
		Input.SetMouse(p, false); Host.Step();
	}

	static void Drag(Vector3 from, Vector3 to, float seconds)
	{
		// Moves at 30 steps a second, with at least 2. The default 0.3 s gives 9 steps, so 11
		// frames with the press and the release; 0 s still gives 2 steps.
		int steps = Mathf.Max(2, Mathf.RoundToInt(seconds * 30));
		Input.SetMouse(from, true); Host.Step();
		// Step i sits at fraction i/steps, so the last move lands exactly on to before the release
		// frame.
		for (int i = 1; i <= steps; i++) { Input.SetMouse(Vector3.Lerp(from, to, (float)i / steps), true); Host.Step(); }
		Input.SetMouse(to, false); Host.Step();
	}

	void TapObject(string name)
	{
		var go = Find(name, true) ?? throw new ArgumentException("no active object " + name);
		var p = ScreenPoint(go);
		// UI objects get no screen point from ScreenPoint, so the tap is refused with a hint to
		// press instead.
		if (p == null) { Write(name + (go.transform is RectTransform ? " is UI, which has no layout here: press the method its button calls" : " is not on screen")); return; }
		Tap(p.Value);
	}

	// The camera showing the world now: the enabled camera of an active object (the menu or the engine camera).
	static Camera ActiveCamera => Camera.main ?? Object.FindObjectsOfType<Camera>().FirstOrDefault();

	// Where an object appears on screen (its renderer's centre, else its position), or null when off screen.
	static Vector3? ScreenPoint(GameObject go)
	{
		var cam = ActiveCamera;
		// Null for UI and when no camera exists; callers read null as "not tappable".
		if (cam == null || go.transform is RectTransform) return null;
		var r = go.GetComponent<Renderer>();
		var c = go.GetComponent<Collider>();
		var world = r != null && r.bounds.size != Vector3.zero ? r.bounds.center : go.transform.position;
		// A box collider's centre overrides the renderer centre, so the tap lands where the
		// collider is.
		if (c is BoxCollider b) world = go.transform.TransformPoint(b.center);
		var p = cam.WorldToScreenPoint(world);
		// Edges count as on screen; a point past any edge gives null.
		if (p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height) return null;
		// Rounded to whole pixels: (512.4, 300.6) becomes (512, 301).
		return new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), 0);
	}

	void Press(string target, string arg)
	{
		// Split at the last dot: "GameMenuModel.ClickPlay" gives type "GameMenuModel" and method
		// "ClickPlay".
		int dot = target.LastIndexOf('.');
		if (dot < 0) throw new ArgumentException("press Type.Method [arg]");
		string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		// Only enabled scripts on active objects can receive a press.
		var comps = Host.AllObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(c => c.enabled).ToList();
		// An exact type name wins; otherwise the first component with a base class of that name is
		// taken.
		var comp = comps.FirstOrDefault(c => c.GetType().Name == typeName) ?? comps.FirstOrDefault(c => IsA(c.GetType(), typeName));
		// With no live component, the type is looked up by name in the game's assembly so that its
		// static methods can be called.
		var type = comp?.GetType() ?? typeof(GameCore).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
		// Overloads are matched by argument count only: 0 with no argument, otherwise 1.
		var statics = type?.GetMethods(BindingFlags.Static | BindingFlags.Public).Where(m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1)).ToList();
		// The static path is taken only when no active component matched.
		if (comp == null && statics?.Count > 0)
		{
			// a static helper of the game's (GameSettings.GetLevelConfig 7): its result is printed
			var r = statics[0].Invoke(null, arg == null ? null : new[] { Convert(arg, statics[0].GetParameters()[0].ParameterType) });
			// The result is printed as its public fields, "name value" joined by commas; a result
			// with no public fields is printed whole through Fmt.
			Write(r == null ? "done" : string.Join(", ", r.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => f.Name + " " + Fmt(f.GetValue(r))).DefaultIfEmpty(Fmt(r))));
			return;
		}
		if (comp == null) { Write("no active " + typeName); return; }
		// a model's buttons are on its canvas: while that is hidden they can't be pressed
		var canvas = Scenes.CanvasModels.FirstOrDefault(kv => kv.Value.Contains(comp) && !(comp is GameCore)).Key;
		if (canvas != null && !canvas.activeInHierarchy) { Write(typeName + "'s screen (" + canvas.name + ") is not shown"); return; }
		var methods = comp.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
			.Where(m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1)).ToList();
		if (methods.Count == 0) { Write(typeName + " has no public method " + methodName + (arg == null ? "()" : "(arg)")); return; }
		// as a button: only while the button the game's code hides or disables is shown and interactable
		string refused = ButtonRefusal(comp.GetType().Name + "." + methodName, arg, comp);
		if (refused != null) { Write(refused); return; }
		var method = methods[0];
		object[] args = arg == null ? null : new[] { Convert(arg, method.GetParameters()[0].ParameterType) };
		// An exception thrown by the game's method is logged rather than rethrown, so the frame
		// below still runs.
		try { method.Invoke(comp, args); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		Host.Step();
	}

	static string ButtonRefusal(string method, string arg, Component comp)
	{
		// Every wired button for this method must pass, whether its entry names no argument or
		// names this exact one; the first button that fails gives the message.
		foreach (var field in Wiring.Buttons.Where(b => b.method == method && (b.arg == null || b.arg == arg)).Select(b => b.button))
		{
			int dot = field.IndexOf('.');
			// "Type.field" reads the field from the first script of that type among all objects; a
			// name with no dot reads it from the pressed component.
			var owner = dot < 0 ? comp : Host.AllObjects.SelectMany(g => g.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == field.Substring(0, dot));
			string name = field.Substring(dot + 1);
			var value = owner?.GetType().GetField(name)?.GetValue(owner);
			// The field may hold the button's GameObject or any component on it.
			var button = value as GameObject ?? (value as Component)?.gameObject;
			if (button == null || !button.activeInHierarchy) return name + " is hidden";
			// Only a Button component's interactable flag can refuse; an object without a Button
			// passes.
			if (button.GetComponent<Button>()?.interactable == false) return name + " is disabled";
		}
		return null;
	}

	/// <summary>
	/// Walks the base-class chain comparing short names only.
	/// </summary>
	static bool IsA(Type t, string name) { for (; t != null; t = t.BaseType) if (t.Name == name) return true; return false; }

	static object Convert(string s, Type t)
	{
		if (t == typeof(string)) return s;
		// Only "1" or "true" (any case) give true, so "yes" converts to false.
		if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
		// Enum names match without regard to case.
		if (t.IsEnum) return Enum.Parse(t, s, true);
		// Other types go through ChangeType with the invariant culture: "7" for an int parameter
		// becomes 7.
		return System.Convert.ChangeType(s, t, Inv);
	}

	void Slide(string name, float value)
	{
		var slider = Find(name, true)?.GetComponent<Slider>();
		if (slider == null) { Write("no active slider " + name); return; }
		// Setting Slider.value clamps it to the slider's range and fires onValueChanged, so the
		// listeners wired to the slider run.
		slider.value = value;
		Host.Step();
	}

	// The active object of that name (path "A/B" allowed, "#N" picks the N-th), else with any: an inactive one.
	static GameObject Find(string name, bool activeOnly)
	{
		int n = 1, hash = name.LastIndexOf('#');
		// "Star#3" gives name "Star" and n 3; a suffix that is not a number, or a # at the very
		// start, leaves the name whole with n 1.
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash); else n = 1;
		string leaf = name.Split('/').Last();
		// The leaf name must match exactly; when a path is given, the object's full path must also
		// end with it.
		var all = Host.AllObjects.Where(g => g.name == leaf && (name == leaf || Path(g).EndsWith(name))).ToList();
		var active = all.Where(g => g.activeInHierarchy).ToList();
		// Active objects come first; inactive ones are considered only when activeOnly is false,
		// counting the N-th among all objects of that name.
		if (active.Count >= n) return active[n - 1];
		return activeOnly ? null : all.Skip(n - 1).FirstOrDefault();
	}

	/// <summary>
	/// The full path from the root, joined with "/".
	/// </summary>
	static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;

	// The jigsaw scene's piece N drawn by JigsawDrawing into a white texture (shown coarsely, '#' where darkened) and by JigsawDebugHelpers as debug lines.
	void Draw(int n)
	{
		var logic = Object.FindObjectOfType<JigsawGameLogic>() ?? throw new ArgumentException("draw needs the jigsaw scene (--scene jigsaw)");
		// Builds a grid from the scene logic's own sizes, rotation, skew and seed, then takes
		// piece n.
		var piece = new JigsawGrid(logic.PiecesH, logic.PiecesV, logic.ImageWidth, logic.ImageHeight, logic.JigsawPieceRotation, logic.JigsawPieceSkew, logic.JigsawSeed).Pieces[n];
		// Reads JigsawDrawing's private static scale fields, so the texture has the size that
		// drawing expects.
		float Scale(string f) => (float)typeof(JigsawDrawing).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// The scaled image size, rounded up, plus 2.
		int w = Mathf.CeilToInt(logic.ImageWidth * Scale("scaleX")) + 2, h = Mathf.CeilToInt(logic.ImageHeight * Scale("scaleY")) + 2;
		var tex = new Texture2D(w, h);
		// Starts all white, so any pixel the drawing darkened can be found by a red channel below
		// 1.
		for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) tex.SetPixel(x, y, Color.white);
		JigsawDrawing.DrawPiece(tex, piece, 0.5f);
		// The difference in Debug.LinesDrawn before and after counts only this piece's debug
		// lines.
		int before = Debug.LinesDrawn;
		JigsawDebugHelpers.DrawPiece(piece, Color.green);
		var dark = new bool[w * h];
		for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) dark[y * w + x] = tex.GetPixel(x, y).r < 1;
		Write($"piece {n} drawn into a {w}x{h} texture ({dark.Count(d => d)} pixels darkened) and as {Debug.LinesDrawn - before} debug lines:");
		// Cells are cw wide and twice as tall, giving at most about 64 columns; a width of 200
		// gives cw 4, ch 8 and 50 columns.
		int cw = Mathf.CeilToInt(w / 64f), ch = cw * 2;
		// Rows run from the top down, since texture row 0 is the bottom.
		for (int y = h - 1; y >= 0; y -= ch)
		{
			var row = new StringBuilder();
			for (int x = 0; x < w; x += cw)
			{
				bool any = false;
				// A cell prints # if any of its pixels is dark; the loops stop at the first dark
				// pixel.
				for (int yy = y; yy > y - ch && yy >= 0 && !any; yy--) for (int xx = x; xx < x + cw && xx < w && !any; xx++) any = dark[yy * w + xx];
				row.Append(any ? '#' : '.');
			}
			Write(row.ToString());
		}
	}

	// ---- what the screen shows ----

	static readonly Dictionary<int, string> StateNames = typeof(GameSettings).GetFields().Concat(typeof(Constants).GetFields())
		.Where(f => f.IsLiteral && f.FieldType == typeof(int) && (f.Name.StartsWith("GAME_STATE_") || f.Name.StartsWith("STATE_")))
		.GroupBy(f => (int)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name.Replace("GAME_STATE_", "").Replace("STATE_", ""));

	void Show()
	{
		var core = Scenes.Core;
		var save = GamePersistence.current;
		if (core != null && save != null)
		{
			// A state with no named constant prints "?".
			StateNames.TryGetValue(core.gameState, out var state);
			Write($"state {core.gameState} ({state ?? "?"})  coins {save.totalCoins}  diamonds {save.totalDiamonds}  stars {save.totalStars}  map {core.currentMap}");
			var game = core.modelHiddenScenes;
			// The level is printed 1-based with its 0-based index beside it.
			if (core.goGameHolder.activeSelf)
				Write($"level {game.currentScene + 1} (index {game.currentScene})  mastery {game.currentMastery}  score {game.score}  hints used {game.totalHintsUsed}");
		}
		// Root objects that have a RectTransform are taken as the canvases, and only active ones
		// are listed.
		foreach (var canvas in Host.AllObjects.Where(g => g.transform.parent == null && g.activeInHierarchy && g.transform is RectTransform))
		{
			Write("[" + canvas.name + "]");
			ShowUI(canvas.transform, 1);
			if (Scenes.CanvasModels.TryGetValue(canvas, out var models))
				foreach (var m in models) ShowActions(m, 1);
		}
		ShowWorld();
	}

	void ShowUI(Transform t, int depth)
	{
		foreach (Transform ch in t)
		{
			var go = ch.gameObject;
			// activeSelf is enough here, because the walk descends only through shown parents.
			if (!go.activeSelf) continue;
			var parts = new List<string>();
			var text = go.GetComponent<TMP_Text>();
			// Newlines are escaped so each text stays on one line.
			if (text != null) parts.Add("\"" + (text.text ?? "").Replace("\n", "\\n") + "\"" + (text.alpha < 1 ? $" (alpha {text.alpha:0.##})" : ""));
			var button = go.GetComponent<Button>();
			if (button != null) parts.Add(button.interactable ? "button" : "button, disabled");
			var slider = go.GetComponent<Slider>();
			if (slider != null) parts.Add($"slider {slider.value:0.##} of {slider.minValue:0.##}..{slider.maxValue:0.##}");
			var image = go.GetComponent<Image>();
			if (image != null && image.fillAmount < 1) parts.Add($"fill {image.fillAmount:0.##}");
			var raw = go.GetComponent<RawImage>();
			if (raw != null) parts.Add("picture " + (raw.texture != null ? raw.texture.name : "none"));
			// A sprite name is listed only for images that are not buttons.
			if (image != null && image.sprite != null && button == null) parts.Add("image " + image.sprite.name);
			var panel = go.GetComponent<MonoBehaviour>(); // a panel script (BasicCanvasFader and its kin)
			var group = go.GetComponent<CanvasGroup>();
			// The first script is named only when its type lives outside UnityEngine.Object's
			// assembly.
			if (panel != null && panel.GetType().Assembly != typeof(Object).Assembly) parts.Add(panel.GetType().Name);
			if (group != null && group.alpha < 1) parts.Add($"alpha {group.alpha:0.##}");
			// An object is listed if it has something to report, a CanvasGroup, or no children and
			// no particle system; unlisted objects add no indent, so their children keep the
			// parent's depth.
			bool shown = parts.Count > 0 || group != null || (ch.childCount == 0 && go.GetComponent<ParticleSystem>() == null);
			if (shown) Write(new string(' ', depth * 2) + go.name + (parts.Count > 0 ? ": " + string.Join(", ", parts) : ""));
			if (panel is BasicCanvasFader) ShowActions(panel, depth + 1);
			ShowUI(ch, shown ? depth + 1 : depth);
		}
	}

	/// <summary>
	/// Method-name prefixes that are not taken for button actions; names starting with PlayClicked
	/// are kept despite "Play".
	/// </summary>
	static readonly string[] NotActions = { "Init", "Update", "Set", "Get", "Log", "Show", "Fade", "Reset", "Play", "Begin", "Purge", "Remove", "Clean", "Transfer", "Level", "Initialize", "Refresh" };

	// The methods a panel's buttons would call (public, declared in the game's own types).
	void ShowActions(Component c, int depth)
	{
		if (c == null) return;
		var names = new List<string>();
		// Walks the type and its bases, stopping at engine types or BasicCanvasFader, so the
		// fader's own methods are not listed.
		for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(BasicCanvasFader); t = t.BaseType)
			foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				if (m.ReturnType == typeof(void) && m.GetParameters().All(p => p.ParameterType.IsPrimitive || p.ParameterType == typeof(string)) && m.GetParameters().Length <= 1 && !m.IsSpecialName && !NotActions.Any(p => m.Name.StartsWith(p) && !m.Name.StartsWith("PlayClicked")))
					names.Add(m.Name + string.Concat(m.GetParameters().Select(p => " <" + p.ParameterType.Name.ToLowerInvariant() + ">")));
		// For GameCore, only the ClickClassic and ClickMore methods are listed.
		if (c is GameCore) names = names.Where(n => n.StartsWith("ClickClassic") || n.StartsWith("ClickMore")).ToList();
		// Distinct merges a name declared both in a type and again in its base.
		if (names.Count > 0) Write(new string(' ', depth * 2) + "press " + c.GetType().Name + ".{" + string.Join(" | ", names.Distinct()) + "}");
	}

	// The tappable world objects on screen (colliders), with what each is, and the map or puzzle summary.
	void ShowWorld()
	{
		var cam = ActiveCamera;
		if (cam == null) return;
		Write($"[world, {cam.name}]");
		var core = Scenes.Core;
		if (core != null && core.background.activeInHierarchy)
			Write($"  background picture {core.background.GetComponent<Renderer>().sharedMaterial?.mainTexture?.name ?? "none"}, live effects: "
				+ string.Join(", ", GameObject.FindGameObjectsWithTag("LiveDG").SelectMany(g => g.transform.Cast<Transform>()).Select(t => t.name).DefaultIfEmpty("none")));
		if (core != null && core.gameConfig.goMapHolder.activeInHierarchy)
			Write($"  map scroll y {core.gameConfig.goMapHolder.transform.position.y:0.##} (from {core.gameConfig.mapMaxY:0.##} down to {core.gameConfig.mapMinY:0.##})");
		var live = Host.AllObjects.Where(g => g.activeInHierarchy).ToList();
		// Pieces without a HiddenScenesPiece script are counted as in place; the count below
		// includes every shown piece.
		int placed = live.Count(g => g.name.StartsWith("Piece ") && g.GetComponent<MeshRenderer>() != null && g.GetComponent<HiddenScenesPiece>() == null);
		int pieces = live.Count(g => g.name.StartsWith("Piece ") && g.GetComponent<MeshRenderer>() != null);
		var tappable = live.Where(g => g.GetComponent<Collider>() != null).ToList();
		var total = tappable.GroupBy(g => g.name).ToDictionary(g => g.Key, g => g.Count());
		var seen = new Dictionary<string, int>();
		// The #k numbering matches Find's #N only when every active object of that name has a
		// collider.
		foreach (var go in tappable)
		{
			// Off-screen objects are still counted, so the numbering does not change as things
			// scroll.
			seen[go.name] = seen.TryGetValue(go.name, out var k) ? k + 1 : 1;
			var p = ScreenPoint(go);
			if (p != null) Write($"  {go.name}{(total[go.name] > 1 ? "#" + seen[go.name] : "")} at {p.Value.x:0} {p.Value.y:0}{Describe(go)}");
		}
		// World texts on screen, labelled by grandparent/parent/name.
		foreach (var t in live.Select(g => g.GetComponent<TextMeshPro>()).Where(t => t != null && !string.IsNullOrEmpty(t.text) && ScreenPoint(t.gameObject) != null))
			Write($"  text \"{t.text}\" ({t.transform.parent?.parent?.name}/{t.transform.parent?.name}/{t.name}) at {Scr(ScreenPoint(t.gameObject))}" + (t.alpha < 1 ? $", alpha {t.alpha:0.##}" : ""));
		// With GameCore, counts are printed; without it, as in the jigsaw scene, each piece's name
		// and screen position are listed.
		if (pieces > 0) Write($"  pieces shown: {pieces}" + (core != null ? $", in place: {placed}" : ": " + string.Join(", ", live.Where(g => g.name.StartsWith("Piece ")).Select(g => g.name + " at " + Scr(ScreenPoint(g))))));
		if (core == null && Debug.Lines.Count > 0) Write($"  debug lines on screen: {Debug.Lines.Count} (drawn in all: {Debug.LinesDrawn})");
	}

	static string Describe(GameObject go)
	{
		var piece = go.GetComponent<HiddenScenesPiece>();
		if (piece != null)
		{
			// Piece id 0 is described as the background.
			if (piece.pieceId == 0) return ": background";
			// Looks for another piece under the same parent whose slot equals this piece's id.
			var holder = go.transform.parent.GetComponentsInChildren<HiddenScenesPiece>().FirstOrDefault(x => x.pieceSlot == piece.pieceId && x != piece);
			return $": piece {piece.pieceId} in slot {piece.pieceSlot}" + (piece.flipped ? ", flipped" : "") + (piece.targetRotationIndex != 0 ? ", rotated " + piece.targetRotationIndex : "")
				+ (holder != null ? $", its slot holds {holder.name}" : "");
		}
		Level level = go.GetComponent<GameMenuLevelHolder>()?.levelModel ?? go.GetComponent<ClassicModeLevelHolder>()?.levelModel ?? go.GetComponent<GalleryItemHolder>()?.levelModel;
		if (level != null)
		{
			// The greyscale shader on the holder is read as "not loaded".
			var look = go.GetComponent<Renderer>().sharedMaterial?.shader?.name == "Unlit/GreyScale" ? ", not loaded" : "";
			var picture = go.GetComponentsInChildren<Renderer>().FirstOrDefault(r => r.gameObject.name == "levelImage");
			if (picture != null) look += picture.sharedMaterial?.shader?.name == "Unlit/GreyScale" ? ", picture grey" : ", picture";
			if (go.GetComponent<GameMenuLevelHolder>()?.goCurrent.activeSelf == true) look += ", current (marker)";
			// The level is shown 1-based; stars are its completed masteries.
			return $": level {level.levelIndex + 1}" + (level.locked ? ", locked" : "") + $", stars {level.masteries.Count(m => m.completed)}" + (level.savedToGallery ? ", in gallery" : "") + look;
		}
		var gate = go.GetComponent<MapLock>();
		// Shown as map lockIndex + 1, while the open flag is read from mapsUnlocked at lockIndex -
		// 1.
		if (gate != null) return $": gate to map {gate.lockIndex + 1}" + (GamePersistence.current.mapsUnlocked[gate.lockIndex - 1] ? ", open" : ", locked");
		var chest = go.GetComponent<SuperChest>();
		if (chest != null) return $": super chest of map {chest.chestIndex}" + (GamePersistence.current.superChestsUnlocked[chest.chestIndex - 1] ? ", opened" : "");
		return "";
	}

	void ShowObject(string name)
	{
		var go = Find(name, false);
		if (go == null) { Write("no object " + name); return; }
		var t = go.transform;
		// "inactive (a parent is)" means the object itself is on but an ancestor is off.
		Write($"{Path(go)}: {(go.activeInHierarchy ? "active" : go.activeSelf ? "inactive (a parent is)" : "inactive")}, tag {go.tag}, position {Fmt(t.position)}, local {Fmt(t.localPosition)}, scale {Fmt(t.localScale)}, {t.childCount} children");
		if (t.childCount > 0) Write("  children: " + string.Join(", ", t.Cast<Transform>().Take(30).Select(c => c.name + (c.gameObject.activeSelf ? "" : " (off)"))) + (t.childCount > 30 ? ", ..." : ""));
		// A screen position is computed only for active objects.
		var p = go.activeInHierarchy ? ScreenPoint(go) : null;
		if (p != null) Write($"  on screen at {p.Value.x:0} {p.Value.y:0}");
		foreach (var c in go.GetComponents<Component>())
		{
			// A plain Transform is skipped, since position, local and scale are already printed
			// above.
			if (c is Transform && !(c is RectTransform)) continue;
			Write("  " + c.GetType().Name);
			var type = c.GetType();
			bool ours = type.Assembly != typeof(Object).Assembly;
			foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (f.DeclaringType != typeof(Object) && f.DeclaringType != typeof(Component)) Write($"    {f.Name} = {Fmt(f.GetValue(c))}");
			// The game's own types print only fields; engine types print their properties too.
			if (ours) continue;
			foreach (var pr in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!pr.CanRead || pr.GetIndexParameters().Length > 0 || pr.DeclaringType == typeof(Object) || pr.DeclaringType == typeof(Component) || pr.DeclaringType == typeof(Transform)) continue;
				// These properties are skipped by name, except bounds on a Renderer.
				if (new[] { "material", "materials", "mesh", "image", "rectTransform", "gameObject", "transform", "bounds" }.Contains(pr.Name) && !(c is Renderer && pr.Name == "bounds")) continue;
				// A getter that throws is skipped without output.
				try { Write($"    {pr.Name} = {Fmt(pr.GetValue(c))}"); } catch (Exception) { }
			}
		}
	}

	static string Scr(Vector3? p) => p == null ? "off screen" : $"{p.Value.x:0} {p.Value.y:0}";

	static string Fmt(object v)
	{
		switch (v)
		{
			case null: return "null";
			case string s: return "\"" + s + "\"";
			case float f: return f.ToString("0.###", Inv);
			case Vector3 p: return $"({p.x.ToString("0.##", Inv)}, {p.y.ToString("0.##", Inv)}, {p.z.ToString("0.##", Inv)})";
			case Vector2 p: return $"({p.x.ToString("0.##", Inv)}, {p.y.ToString("0.##", Inv)})";
			// Material comes before the general Object case, so materials print with their shader;
			// a destroyed object compares equal to null through Unity's == and prints as such.
			case Material m: return m == null ? "null (destroyed)" : $"{m.name} (shader {m.shader?.name})";
			case Object o: return o == null ? "null (destroyed)" : o.name + " (" + o.GetType().Name + ")";
			case Level l: return $"level {l.levelIndex + 1}{(l.locked ? " locked" : "")}";
			// Sits after the string case so strings are not treated as lists.
			case IEnumerable e when !(v is string):
				var items = e.Cast<object>().ToList();
				// Prints the count and at most 8 items, each formatted by Fmt: ten ints give "[10]
				// 1, 2, …, 8, ...".
				return $"[{items.Count}] " + string.Join(", ", items.Take(8).Select(Fmt)) + (items.Count > 8 ? ", ..." : "");
			default:
				return System.Convert.ToString(v, Inv);
		}
	}

	// The saved game as PlayerPrefs holds it: its values, then each level with any progress.
	void Save(bool json)
	{
		// The whole save is the single PlayerPrefs string "GameSave".
		if (!PlayerPrefs.HasKey("GameSave")) { Write("no saved game"); return; }
		string text = PlayerPrefs.GetString("GameSave");
		if (json) { Write(text); return; }
		var g = JsonUtility.FromJson<GamePersistence>(text);
		var values = typeof(GamePersistence).GetFields(BindingFlags.Public | BindingFlags.Instance)
			.Where(f => f.FieldType.IsPrimitive || f.FieldType == typeof(string)).Select(f => f.Name + " " + Fmt(f.GetValue(g)));
		Write(string.Join(", ", values));
		// Bool arrays print as digits: {true, false, true} becomes "101".
		string Bools(bool[] b) => b == null ? "null" : string.Concat(b.Select(x => x ? '1' : '0'));
		Write($"mapsUnlocked {Bools(g.mapsUnlocked)}, classicMapsUnlocked {Bools(g.classicMapsUnlocked)}, superChestsUnlocked {Bools(g.superChestsUnlocked)}, tutorialsShown {Bools(g.tutorialsShown)}, logVars {Bools(g.logVars)}");
		Write($"levels: {g.levels?.Length ?? 0}, unlocked: {g.levels?.Count(l => !l.locked) ?? 0}");
		foreach (var l in g.levels ?? new Level[0])
			if (!l.locked || l.savedToGallery || l.masteries.Any(m => m.completed))
				Write($"  level {l.levelIndex + 1}: {(l.locked ? "locked" : "open")}{(l.savedToGallery ? ", in gallery" : "")}, masteries " +
					string.Join(" ", l.masteries.Select((m, i) => $"{i + 1}:{(m.completed ? "done" : "-")}/{m.bestScore}")));
	}
}
