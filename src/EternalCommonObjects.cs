/*
 * Keeps the first instance across scene loads and immediately destroys any later duplicate.
 */
using UnityEngine;

public class EternalCommonObjects : MonoBehaviour 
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
			DestroyImmediate(gameObject);
		}
	}
}
