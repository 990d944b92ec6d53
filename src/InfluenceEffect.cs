/*
 * Holds inspector-set data: an amount, an influence type and a method name.
 */
using UnityEngine;

public class InfluenceEffect : MonoBehaviour {
	public int amount;
	
	public InfluenceType influenceType;
	
	public string MethodName;
}
