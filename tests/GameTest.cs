// The shared start of the tests: a fresh data folder, the player's own scenes and commands.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests run one at a time, as the assembly attribute sets, because Scenes and
/// GamePersistence.current hold static state shared by all tests.
/// </summary>
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// Each test gets its own temporary data folder, which Dispose removes.
	/// </summary>
	protected readonly string Data = Directory.CreateTempSubdirectory("hiddenscenes-test").FullName;
	protected Commands Cmd;
	protected readonly StringBuilder Log = new StringBuilder();
	protected GameCore Core => Scenes.Core;
	protected static string Cdn => "file://" + Path.GetFullPath(Path.Combine(Options.DefaultStreaming(), "../../../stubs/cdn")) + "/";

	// Starts the loader with this test's data folder and runs on to the title.
	protected void Start(string bundles = null, string scene = null, bool debug = false)
	{
		Cmd = new Commands(line => Log.AppendLine(line));
		Scenes.Start(new Options { Data = Data, Bundles = bundles, Scene = scene, Debug = debug });
		if (scene == null) Assert.True(Scenes.ToTitle(), "the title did not come up");
		else Host.Step();
	}

	// Runs command lines; returns all that was printed meanwhile.
	protected string Run(params string[] lines) => string.Concat(lines.Select(Cmd.Run));

	protected static GamePersistence Save => GamePersistence.current;

	public void Dispose()
	{
		// Any exception text in the log fails the test.
		Assert.DoesNotContain("Exception: ", Log.ToString());
		Directory.Delete(Data, true);
	}
}
