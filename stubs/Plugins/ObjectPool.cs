// Stand-in for the community ObjectPool script: hands out copies of the prefabs set in the scene
// by name, reusing the ones given back.
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
	public static ObjectPool instance;

	public GameObject[] objectPrefabs;
	readonly Dictionary<string, List<GameObject>> pooled = new Dictionary<string, List<GameObject>>();

	void Awake()
	{
		instance = this;
	}

	GameObject Prefab(string name)
	{
		foreach (var prefab in objectPrefabs)
			if (prefab != null && prefab.name == name) return prefab;
		return null;
	}

	/// <summary>A pooled copy of the named prefab, active and unparented; a new copy when none is
	/// pooled, unless onlyPooled; null for an unknown name.</summary>
	public GameObject GetObjectForType(string objectType, bool onlyPooled)
	{
		var prefab = Prefab(objectType);
		if (prefab == null) return null;
		if (pooled.TryGetValue(objectType, out var list))
		{
			list.RemoveAll(go => !go);
			if (list.Count > 0)
			{
				var go = list[0];
				list.RemoveAt(0);
				go.transform.parent = null;
				go.SetActive(true);
				return go;
			}
		}
		if (onlyPooled) return null;
		var copy = (GameObject)Instantiate(prefab);
		copy.name = prefab.name;
		return copy;
	}

	public void PoolObject(GameObject obj)
	{
		if (Prefab(obj.name) == null) return;
		obj.SetActive(false);
		obj.transform.parent = transform;
		if (!pooled.TryGetValue(obj.name, out var list)) pooled[obj.name] = list = new List<GameObject>();
		if (!list.Contains(obj)) list.Add(obj);
	}
}
