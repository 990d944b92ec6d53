/*
 * Keeps the first instance across scene loads; later copies are destroyed after the current frame.
 */
using UnityEngine;

public class EternalCommonUIObjects : MonoBehaviour 
{
	public static GameObject instance;

	void Awake() 
	{
		if (instance == null) 
		{
			DontDestroyOnLoad(gameObject);
			instance = gameObject;
		} 
		else 
		{
			Destroy(gameObject);
		}
	}
}
