/*
 * On start, points the button message at the scene object named targetName, if both exist.
 */
using UnityEngine;

public class NGUIButtonTargetKeeper : MonoBehaviour {
	
	public string targetName = "Store";
	
	public UIButtonMessage buttonMessage;
	
	
	void Start () 
	{
		GameObject target = GameObject.Find(targetName);
		if (target != null && buttonMessage != null)
		{
			buttonMessage.target = target;
		}
	}
}
