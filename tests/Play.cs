// Plays the game as the console host does: a fresh engine and prefs file, the host's scene
// builders, its typed commands, and the logs and records the run left.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
	public readonly List<string> Logs = new List<string>();
	readonly string prefsFile = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N") + ".prefs");
	readonly StringWriter output = new StringWriter();

	/// <summary>Boots like the host: Loading, then MainMenu one second later.</summary>
	public Play(Action<Play> beforeBoot = null)
	{
		Application.RegisterLogCallback((message, stack, type) => Logs.Add(type + ": " + message));
		Engine.Reset(prefsFile);
		AndroidInAppPurchaseManager.PaymentAccepted = sku => false;
		Scenes.Register();
		Commands.Out = output;
		beforeBoot?.Invoke(this);
		Engine.LoadNow("Loading");
		Run("wait 1.1");
	}

	/// <summary>Runs typed host commands, one per line; returns what they printed.</summary>
	public string Run(string commands)
	{
		output.GetStringBuilder().Clear();
		foreach (var line in commands.Split('\n')) Commands.Execute(line);
		return output.ToString();
	}

	public static GameObject Find(string path) { return GameObject.Find(path); }
	public static T Get<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }
	public static string Text(string path) { return Get<UILabel>(path).text; }
	public static bool Shown(string path) { return GameObject.Find(path) != null; }
	public static bool Recorded(string record) { return Engine.Records.Contains(record); }

	public IEnumerable<string> Errors { get { return Logs.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")); } }

	public void Dispose()
	{
		Application.RegisterLogCallback(null);
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
		if (File.Exists(prefsFile)) File.Delete(prefsFile);
	}
}
