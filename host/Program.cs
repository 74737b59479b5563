using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// The program's start: builds the scene, runs its frames in real time and applies one typed
/// command a line from standard input, printing the screen after each. Its arguments set the
/// scene's build settings, NAME=VALUE by a public field of BuildTypeSettings, as the editor would.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		List<Action> settings = new List<Action>();
		foreach (string arg in args)
		{
			string[] pair = arg.Split(new[] { '=' }, 2);
			FieldInfo field = typeof(BuildTypeSettings).GetField(pair[0]);
			if (field == null)
			{
				Console.Error.WriteLine(pair[0] + " is not a build setting (NAME=VALUE, NAME a public field of BuildTypeSettings)");
				return 2;
			}
			object value = null;
			try
			{
				if (pair.Length == 2) value = Driver.Value(pair[1], field.FieldType);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
			{
			}
			if (value == null)
			{
				Console.Error.WriteLine(arg + ": " + pair[0] + " takes a " + field.FieldType.Name + " (NAME=VALUE)");
				return 2;
			}
			settings.Add(() => field.SetValue(Singleton<BuildTypeSettings>.inst, value));
		}
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		SceneBuilder.Build(() => settings.ForEach(set => set()));
		EngineLoop.Frame(Driver.FrameTime);
		Console.Write(Driver.Describe());
		Stopwatch clock = Stopwatch.StartNew();
		// "wait S" lets S seconds of real time pass while the frames run, before the next command.
		Stopwatch waiting = new Stopwatch();
		double waitSeconds = 0;
		while (!EngineLoop.QuitRequested)
		{
			if (clock.Elapsed.TotalSeconds >= Driver.FrameTime)
			{
				EngineLoop.Frame((float)clock.Elapsed.TotalSeconds);
				clock.Restart();
			}
			string command;
			if (waiting.IsRunning)
			{
				if (waiting.Elapsed.TotalSeconds < waitSeconds)
				{
					Thread.Sleep(1);
					continue;
				}
				waiting.Reset();
				Console.Write(Driver.Describe());
			}
			else if (lines.TryTake(out command, 1))
			{
				Console.WriteLine("> " + command);
				try
				{
					string[] words = Driver.Words(command);
					if (words.Length == 2 && words[0] == "wait")
					{
						waitSeconds = Driver.Number(words[1]);
						waiting.Start();
						continue;
					}
					Driver.Execute(command);
				}
				catch (Exception e)
				{
					Console.WriteLine("ERROR " + (e is ArgumentException || e is FormatException ? e.Message : (e.InnerException ?? e).ToString()));
				}
				Console.Write(Driver.Describe());
				clock.Restart();
			}
			else if (lines.IsCompleted)
			{
				EngineLoop.Quit();
			}
		}
		return 0;
	}
}
