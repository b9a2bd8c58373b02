// The program: runs the game headless, feeding typed commands as a player's touches.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		using (GameRunner runner = new GameRunner())
		{
			string line;
			while ((line = input.ReadLine()) != null)
				if (!runner.Execute(line))
					break;
		}
		return 0;
	}
}
