using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The program's start: builds the scene, runs its frames in real time and applies one typed
/// command a line from standard input, printing the screen after each.
/// </summary>
public static class Program
{
	public static void Main()
	{
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		SceneBuilder.Build();
		EngineLoop.Frame(Driver.FrameTime);
		Console.Write(Driver.Describe());
		Stopwatch clock = Stopwatch.StartNew();
		while (!EngineLoop.QuitRequested)
		{
			string command;
			if (lines.TryTake(out command, 1))
			{
				Console.WriteLine("> " + command);
				try
				{
					Driver.Execute(command);
				}
				catch (Exception e)
				{
					Console.WriteLine("ERROR " + (e is ArgumentException ? e.Message : (e.InnerException ?? e).ToString()));
				}
				Console.Write(Driver.Describe());
				clock.Restart();
			}
			else if (lines.IsCompleted)
			{
				EngineLoop.Quit();
			}
			else if (clock.Elapsed.TotalSeconds >= Driver.FrameTime)
			{
				EngineLoop.Frame((float)clock.Elapsed.TotalSeconds);
				clock.Restart();
			}
		}
	}
}
