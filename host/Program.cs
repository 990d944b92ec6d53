// The start: a console program that does the engine's part. It registers the scene builders,
// loads "Loading" and reads one command per line until quit or the end of its input.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string prefs = "Program.prefs";
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "--prefs") prefs = args[i + 1];

			Application.RegisterLogCallback((message, stackTrace, type) =>
				Console.Error.WriteLine(type + ": " + message + (type == LogType.Exception ? "\n" + stackTrace : "")));
			Engine.RecordAdded += record => Console.Error.WriteLine("record: " + record);
			Engine.Reset(prefs);
			Scenes.Register();
			Engine.LoadNow("Loading");

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (!Commands.Execute(line)) break;
			}
			PlayerPrefs.Save();
			return 0;
		}
	}
}
