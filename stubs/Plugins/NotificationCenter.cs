// Stand-in for the community NotificationCenter script: a component on its own object, made on
// first use, that keeps observers by notification name and sends each posted name as a message to
// every live observer of it.
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter : MonoBehaviour
{
	static NotificationCenter defaultCenter;
	readonly Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

	public static NotificationCenter DefaultCenter
	{
		get
		{
			if (!defaultCenter) defaultCenter = new GameObject("Default Notification Center").AddComponent<NotificationCenter>();
			return defaultCenter;
		}
	}

	public void AddObserver(Component observer, string name)
	{
		if (!observers.TryGetValue(name, out var list)) observers[name] = list = new List<Component>();
		if (!list.Contains(observer)) list.Add(observer);
	}

	public void RemoveObserver(Component observer, string name)
	{
		if (observers.TryGetValue(name, out var list)) list.Remove(observer);
	}

	public void PostNotification(Component sender, string name)
	{
		if (!observers.TryGetValue(name, out var list)) return;
		foreach (var observer in list.ToArray())
		{
			if (!observer)
			{
				list.Remove(observer);
				continue;
			}
			var behaviour = observer as MonoBehaviour;
			if (behaviour != null && behaviour.gameObject.activeInHierarchy) Receive(behaviour, name);
		}
	}

	static void Receive(MonoBehaviour observer, string name)
	{
		var method = observer.GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (method == null) return;
		try { method.Invoke(observer, null); }
		catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
	}
}
