// The player: starts the loader scene (or --scene main / jigsaw), then runs commands from standard input, one a line, until its end.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Options options;
		try { options = Options.Parse(args); }
		catch (ArgumentException e) { Console.Error.WriteLine(e.Message); return 2; }
		var commands = new Commands(Console.WriteLine);
		Scenes.Start(options);
		if (options.Scene == null && !Scenes.ToTitle()) Console.WriteLine("the title did not come up");
		else if (options.Scene != null) Host.Step();
		commands.Run("show");
		for (string line; (line = Console.ReadLine()) != null;)
		{
			if (Console.IsInputRedirected && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
			commands.Run(line);
		}
		return 0;
	}
}
