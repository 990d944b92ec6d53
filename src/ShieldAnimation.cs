/*
 * Pulses the shield material's _Strength between 0.5 and 2.5 along a sine wave that advances at
 * iSpeed.
 */
using UnityEngine;

public class ShieldAnimation : MonoBehaviour {

	public GameObject iShield;
	
	public float iSpeed;
	private Material mMaterial;
	private float mTime;
	
	// Use this for initialization
	void Start () {
		mMaterial = iShield.renderer.material;
		mTime = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{	
		mTime += Time.deltaTime * iSpeed;
		mMaterial.SetFloat("_Strength", 1.5f + Mathf.Sin(mTime));
	}
}
