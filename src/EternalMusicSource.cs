/*
 * Keeps one music source object alive across scene loads and destroys any duplicate created later.
 */
using UnityEngine;

public class EternalMusicSource : MonoBehaviour 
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
