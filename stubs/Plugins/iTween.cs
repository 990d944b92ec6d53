// Stand-in for the iTween animation library: MoveTo and ScaleTo move an object's position or
// scale to where they are asked over the given time; a new tween of the same kind replaces the
// running one. Easing is not modelled: the object ends where asked.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutCubic, easeOutElastic, easeInOutExpo }

	string kind;
	bool isLocal;
	Vector3 from, to;
	float duration, elapsed;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }

	static void Launch(GameObject target, string kind, Hashtable args)
	{
		foreach (var running in target.GetComponents<iTween>())
			if (running.kind == kind) Destroy(running);
		var tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.from = tween.Current();
		var key = kind == "move" ? "position" : "scale";
		var goal = args.ContainsKey(key) ? (Vector3)args[key] : tween.from;
		if (args.ContainsKey("x")) goal.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) goal.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) goal.z = Convert.ToSingle(args["z"]);
		tween.to = goal;
	}

	Vector3 Current()
	{
		if (kind == "scale") return transform.localScale;
		return isLocal ? transform.localPosition : transform.position;
	}

	void Apply(Vector3 v)
	{
		if (kind == "scale") transform.localScale = v;
		else if (isLocal) transform.localPosition = v;
		else transform.position = v;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		Apply(Vector3.Lerp(from, to, duration > 0f ? elapsed / duration : 1f));
		if (elapsed >= duration) Destroy(this);
	}
}
