using System.Linq;
using UnityEngine;
using Xunit;

// What a player would see of the pieces: each mesh's front covers its outline, shows its own part of the picture,
// and pieces 1..n-1 are equal and lie side by side in front of the backdrop.
public class ShapeTests : GameTest
{
	/// <summary>
	/// z of the cross product of ab and ac. It is negative when a, b, c run clockwise: (0,0),
	/// (0,1), (1,0) gives -1.
	/// </summary>
	static float Cross(Vector2 a, Vector2 b, Vector2 c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	/// <summary>
	/// Shoelace area, signed like Cross: the unit square listed (0,0), (0,1), (1,1), (1,0) gives
	/// -1.
	/// </summary>
	static float Area(Vector2[] p) => Enumerable.Range(0, p.Length).Sum(i => p[i].x * p[(i + 1) % p.Length].y - p[(i + 1) % p.Length].x * p[i].y) / 2;

	// The front (submesh 0) as the camera sees it, in the parent's space: triangles, each with its signed area (clockwise < 0).
	static Vector2[][] Front(MeshFilter f) => Front(f.sharedMesh, f.transform.localPosition);
	/// <summary>
	/// Front triangles run clockwise, so the sum is negated to give a positive area.
	/// </summary>
	static float FrontArea(Vector2[][] tris) => -tris.Sum(t => Cross(t[0], t[1], t[2]) / 2);
	static Vector2[][] Front(Mesh m, Vector2 at)
	{
		var v = m.vertices;
		var t = m.GetTriangles(0);
		return Enumerable.Range(0, t.Length / 3).Select(i => new[] { (Vector2)v[t[3 * i]] + at, (Vector2)v[t[3 * i + 1]] + at, (Vector2)v[t[3 * i + 2]] + at }).ToArray();
	}

	// The front faces the camera (every triangle clockwise) and covers exactly the outline's area; every vertex shows
	// the picture at its own place (uv = image coordinates) and the outline's corners are there.
	static void CoversOutline(Mesh m, Vector2 at, Vector2[] outline, Vector2 size, string what)
	{
		// Outlines are in picture fractions, scaled here by the picture size. The tolerance is
		// 0.1% of the area.
		float area = System.Math.Abs(Area(outline)) * size.x * size.y, tol = area * 1e-3f;
		var tris = Front(m, at);
		// The small positive allowance lets degenerate slivers through.
		Assert.True(tris.All(t => Cross(t[0], t[1], t[2]) <= 1e-6f), what + ": a front triangle faces away");
		Assert.True(System.Math.Abs(FrontArea(tris) - area) < tol, what + $": front area {FrontArea(tris)} vs outline {area}");
		var v = m.vertices;
		var uv = m.uv;
		// uv times the picture size must give the vertex's place, so uv is that place as a
		// fraction of the picture.
		Assert.True(v.Select((p, i) => (Vector2.Scale(uv[i], size) - ((Vector2)p + at)).magnitude).Max() < 1e-3f, what + ": uv is not the picture at the vertex");
		Assert.True(outline.All(o => v.Any(p => (((Vector2)p + at) - Vector2.Scale(o, size)).magnitude < 1e-3f)), what + ": an outline corner is missing");
	}

	[Fact]
	public void MeshCoversExactlyItsOutline()
	{
		// 9.6 is 6 times the factories' heightRatio of 1.6.
		var size = new Vector2(6, 9.6f);
		var factories = new IShapeFactory[] { new SquareShapeFactory(4) { heightRatio = 1.6f }, new DiamondShapeFactory(6) { heightRatio = 1.6f },
			new HexagonShapeFactory(4) { heightRatio = 1.6f, heightModifier = 1.44f }, new SquareShapeFactory(6) { heightRatio = 1.6f, hideBevel = true } };
		foreach (var f in factories)
			foreach (int id in new[] { 0, 1, f.GetPieceCount() - 1 })
			{
				var mf = new MeshFactory { depth = 0.2f };
				mf.SetMeshScale(size.x, size.y);
				var mesh = mf.CreateMeshFromShapeFactory(f, id, out var at);
				CoversOutline(mesh, at, f.CreateBoundary(id), size, f.GetType().Name + " piece " + id);
			}

		// jigsaw outlines are concave: the scene's pieces against JigsawShapeFactory's outlines of the same grid
		Start(scene: "jigsaw");
		var l = Object.FindObjectOfType<JigsawGameLogic>();
		// The grid is built from the scene's own settings so its outlines describe the same
		// pieces.
		var shapes = new JigsawShapeFactory(new JigsawGrid(l.PiecesH, l.PiecesV, l.ImageWidth, l.ImageHeight, l.JigsawPieceRotation, l.JigsawPieceSkew, l.JigsawSeed), l.SideSmoothness, l.PlugSteps);
		var pieces = l.GetComponentsInChildren<MeshFilter>();
		Assert.Equal(shapes.GetPieceCount(), pieces.Length);
		for (int i = 0; i < pieces.Length; i++)
			CoversOutline(pieces[i].sharedMesh, pieces[i].transform.localPosition, shapes.CreateBoundary(i), new Vector2(l.ImageWidth, l.ImageHeight), "jigsaw piece " + i);
	}

	// A level's pieces as built for the player (scene index mod 3: square, diamond, hexagon; mastery 5 forces square pieces)
	[Theory]
	[InlineData(1, 0, 1)]
	[InlineData(2, 0, 2)]
	[InlineData(3, 0, 0)]
	[InlineData(1, 2, -1)]
	[InlineData(2, 2, -1)]
	public void LevelPiecesAreEqualSideBySideInFrontOfTheBackdrop(int level, int mode, int size)
	{
		Start();
		// Tutorials marked shown let the level open straight into play.
		Save.tutorialsShown = new[] { true, true, true, true, true };
		foreach (var lv in Save.levels.Take(3)) lv.locked = false;
		// Mode 2 offers no size choice, so an empty command stands in its place.
		Run("press GameCore.ClickClassicMode", "press ClassicModeModel.ClickChooseMode " + mode, size < 0 ? "" : "press ClassicModeModel.ClickChooseSize " + size,
			"wait 0.5", "tap ClassicModeLevelHolder(Clone)#" + level, "press ClassicModeLevelDetail.ClickPlay", "wait 1.2");
		var all = Core.modelHiddenScenes.goPuzzle.GetComponentsInChildren<MeshFilter>(true);
		var placed = all.Where(f => f.GetComponent<HiddenScenesPiece>() != null).OrderBy(f => f.GetComponent<HiddenScenesPiece>().pieceId).ToArray();
		// Piece id 0 is the backdrop.
		var back = placed[0];
		var pieces = placed.Skip(1).ToArray();
		Assert.True(pieces.Length >= 9, pieces.Length + " pieces");

		// the backdrop is the whole picture: its front gives the picture's size
		var bv = back.sharedMesh.vertices;
		var picture = new Vector2(bv.Max(p => p.x) - bv.Min(p => p.x), bv.Max(p => p.y) - bv.Min(p => p.y));
		CoversOutline(back.sharedMesh, back.transform.localPosition, new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) }, picture, "backdrop");
		// Pieces must lie nearer the camera (lower z) than the backdrop's nearest front vertex.
		float backZ = back.sharedMesh.GetTriangles(0).Min(i => bv[i].z) + back.transform.localPosition.z;

		var first = pieces[0].sharedMesh.vertices;
		float area = FrontArea(Front(pieces[0]));
		foreach (var p in pieces)
		{
			var v = p.sharedMesh.vertices;
			var tris = Front(p);
			Assert.True(tris.All(t => Cross(t[0], t[1], t[2]) <= 1e-6f) && System.Math.Abs(FrontArea(tris) - area) < area * 1e-3f, p.name + " front differs");
			// Same vertices in the same order, so pieces differ only by their position.
			Assert.True(v.Length == first.Length && v.Select((q, i) => (q - first[i]).magnitude).Max() < 1e-3f, p.name + " is not the same shape as " + pieces[0].name);
			Assert.True(p.sharedMesh.GetTriangles(0).Max(i => v[i].z) + p.transform.localPosition.z < backZ, p.name + " is not in front of the backdrop");
			Assert.True(tris.SelectMany(t => t).All(q => q.x > -1e-3f && q.y > -1e-3f && q.x < picture.x + 1e-3f && q.y < picture.y + 1e-3f), p.name + " reaches out of the picture");
			Assert.True(p.sharedMesh.uv.Select((u, i) => (Vector2.Scale(u, picture) - ((Vector2)v[i] + (Vector2)p.transform.localPosition)).magnitude).Max() < 1e-3f, p.name + ": uv is not the picture under it");
			if (mode == 2)
			{
				var b = tris.SelectMany(t => t).ToArray();
				Assert.True(System.Math.Abs(b.Max(q => q.x) - b.Min(q => q.x) - b.Max(q => q.y) + b.Min(q => q.y)) < 1e-3f, p.name + " is not square");
			}
			// the borderless piece shown once this one is in place covers the same ground
			var done = all.Single(f => f.name == p.name && f != p);
			Assert.True(((Vector2)done.transform.localPosition - (Vector2)p.transform.localPosition).magnitude < 1e-3f && System.Math.Abs(FrontArea(Front(done)) - area) < area * 1e-3f, p.name + "'s borderless piece differs");
		}

		// no two pieces cover the same point of the picture
		var boxes = pieces.Select(p => (tris: Front(p), min: (Vector2)p.sharedMesh.bounds.min + (Vector2)p.transform.localPosition, max: (Vector2)p.sharedMesh.bounds.max + (Vector2)p.transform.localPosition)).ToArray();
		// Edges count as inside, so a sample exactly on a shared edge would count for two pieces.
		// The odd start fractions and the prime step counts 97 and 151 keep samples off the lines
		// a regular layout's edges fall on.
		for (float x = picture.x * 0.0037f; x < picture.x; x += picture.x / 97)
			for (float y = picture.y * 0.0051f; y < picture.y; y += picture.y / 151)
			{
				var q = new Vector2(x, y);
				// The box test skips far pieces before the triangle test. The last term ignores
				// degenerate triangles.
				int n = boxes.Count(b => q.x >= b.min.x && q.x <= b.max.x && q.y >= b.min.y && q.y <= b.max.y && b.tris.Any(t => Cross(t[0], t[1], q) <= 0 && Cross(t[1], t[2], q) <= 0 && Cross(t[2], t[0], q) <= 0 && Cross(t[0], t[1], t[2]) < 0));
				Assert.True(n <= 1, $"{n} pieces cover {q}");
			}
	}
}
