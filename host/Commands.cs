// The typed commands of the console host: each does what a player's finger, a tilt or the screen
// would, on the objects of the loaded scene, and show, inspect and prefs print what is there.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class Commands
	{
		/// <summary>
		/// Every command writes here, so a caller can swap the writer to capture output.
		/// </summary>
		public static TextWriter Out = Console.Out;

		/// <summary>
		/// Parses with the invariant culture, so "0.5" means one half in any locale. Malformed text
		/// throws FormatException, which Execute does not catch.
		/// </summary>
		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		/// <summary>Runs one command line; false once the session should end.</summary>
		public static bool Execute(string line)
		{
			line = line.Trim();
			// Blank lines and lines starting with # are skipped and keep the session running.
			if (line.Length == 0 || line.StartsWith("#")) return true;
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			// Words are split on single spaces. Commands that end in numbers take every word
			// before those numbers as the path: for "move Cars/Bot1 10 0 20" the path is Cars/Bot1
			// and the position is (10, 0, 20).
			var words = rest.Split(' ');
			switch (verb)
			{
				case "quit":
					return false;
				case "wait":
					Engine.Run(Number(rest));
					break;
				case "click":
					Send(rest, "OnClick", null);
					break;
				case "press":
					Send(rest, "OnPress", true);
					break;
				case "release":
					Send(rest, "OnPress", false);
					break;
				case "type":
					Type(rest);
					break;
				case "slide":
					var slider = Component<UISlider>(string.Join(" ", words.Take(words.Length - 1)));
					if (slider != null) slider.sliderValue = Number(words.Last());
					break;
				case "key":
					Input.PressKey(rest);
					Engine.Step();
					Engine.Step();
					break;
				case "tilt":
					Input.acceleration = new Vector3(Number(rest), 0f, 0f);
					break;
				case "touch":
					// Needs two numbers; with fewer words, indexing words[1] throws.
					Input.Touch(Number(words[0]), Number(words[1]));
					break;
				case "untouch":
					Input.Untouch();
					break;
				case "gui":
					GUI.Click(rest);
					Engine.Step();
					break;
				case "move":
					var target = Find(string.Join(" ", words.Take(words.Length - 3)));
					if (target != null)
						target.transform.position = new Vector3(Number(words[words.Length - 3]), Number(words[words.Length - 2]), Number(words[words.Length - 1]));
					break;
				case "load":
					Engine.LoadNow(rest);
					break;
				case "show":
					Show();
					break;
				case "inspect":
					Inspect(rest);
					break;
				case "prefs":
					foreach (var p in PlayerPrefs.All()) Out.WriteLine(p.Key + " = " + p.Value);
					break;
				default:
					Out.WriteLine("unknown command: " + verb);
					break;
			}
			// Even a known command ends the session if the scene has asked the engine to quit.
			return !Engine.QuitRequested;
		}

		static GameObject Find(string path)
		{
			var go = GameObject.Find(path);
			if (go == null) Out.WriteLine("no active object " + path);
			return go;
		}

		static T Component<T>(string path) where T : Component
		{
			var go = Find(path);
			if (go == null) return null;
			var c = go.GetComponent<T>();
			if (c == null) Out.WriteLine(path + " has no " + typeof(T).Name);
			return c;
		}

		static void Send(string path, string message, object value)
		{
			var go = Find(path);
			// DontRequireReceiver lets a message to an object without a handler pass silently;
			// click sends no argument.
			if (go != null) go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>type PATH TEXT: the longest leading words that name an active object are the path.</summary>
		static void Type(string rest)
		{
			var words = rest.Split(' ');
			// Tries the longest prefix first. For "Name Input Ann Lee" it tests all four words,
			// then three, then "Name Input"; if that object holds a UIInput, "Ann Lee" is
			// submitted. When every word forms the path, the text is empty.
			for (int n = words.Length; n > 0; n--)
			{
				var go = GameObject.Find(string.Join(" ", words.Take(n)));
				var input = go != null ? go.GetComponent<UIInput>() : null;
				if (input == null) continue;
				input.text = string.Join(" ", words.Skip(n));
				input.Submit();
				return;
			}
			Out.WriteLine("no active input in " + rest);
		}

		public static string PathOf(GameObject go)
		{
			var path = go.name;
			// Walks up to the root, prepending names, so a label under UI prints as UI/Ammo.
			for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			return path;
		}

		static void Show()
		{
			Out.WriteLine("level: " + Application.loadedLevelName);
			foreach (var go in Engine.SceneObjects())
			{
				// Inactive objects, including children of inactive parents, are left out.
				if (!go.activeInHierarchy) continue;
				var slider = go.GetComponent<UISlider>();
				var input = go.GetComponent<UIInput>();
				var label = go.GetComponent<UILabel>();
				// The checks run in the order slider, input, button, label, so each object prints
				// one line under its first match, and objects with none of these print nothing.
				// ShopItemParams counts as a button too.
				bool button = go.GetComponent<UIButtonMessage>() != null || go.GetComponent<ShopItemParams>() != null;
				if (slider != null) Out.WriteLine(PathOf(go) + " [slider] " + slider.sliderValue.ToString("0.00", CultureInfo.InvariantCulture));
				else if (input != null) Out.WriteLine(PathOf(go) + " [input] " + input.text);
				else if (button) Out.WriteLine(PathOf(go) + " [button] " + (label != null ? label.text : ""));
				else if (label != null) Out.WriteLine(PathOf(go) + " [label] " + label.text);
			}
			foreach (var element in GUI.Shown) Out.WriteLine("gui " + element);
		}

		static void Inspect(string path)
		{
			var go = Find(path);
			if (go == null) return;
			Out.WriteLine(PathOf(go) + " active=" + go.activeInHierarchy + " position=" + go.transform.position + " rotation=" + go.transform.eulerAngles);
			foreach (var c in go.GetComponents<MonoBehaviour>())
			{
				Out.WriteLine("  " + c.GetType().Name);
				foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					Out.WriteLine("    " + f.Name + " = " + Describe(f.GetValue(c)));
			}
		}

		static string Describe(object value)
		{
			// The UnityEngine.Object bool test makes a destroyed object print null, the same as a
			// missing one.
			if (value is UnityEngine.Object o) return o ? o.name : "null";
			// Lists and arrays are described item by item, recursively.
			if (value is System.Collections.IList list) return "[" + string.Join(", ", list.Cast<object>().Select(Describe)) + "]";
			if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
			return value == null ? "null" : value.ToString();
		}
	}
}
