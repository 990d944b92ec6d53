/*
 * Applies performance settings from the inspector: a frame-rate cap in Awake, terrain LOD and
 * camera culling in Start, and optional periodic garbage collection.
 */
using UnityEngine;
using System;

public class PerformanceSettings : MonoBehaviour {

	public int targetFPS = 30;
	public int terrainMaxLod = 2;
	
	public bool cameraUseOcclusionCulling = false;
	public bool regularGCCollect = false;
	
	void Awake () 
	{
		// Zero or a negative value leaves the engine's frame rate untouched.
		if (targetFPS > 0)
		{
			Application.targetFrameRate = targetFPS;
		}
	}
	
	// Use this for initialization
	void Start () {
		if(Terrain.activeTerrain != null && terrainMaxLod > 0)
		{
		 Terrain.activeTerrain.heightmapMaximumLOD = terrainMaxLod;
		}
		
	    Camera.main.useOcclusionCulling = cameraUseOcclusionCulling;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (regularGCCollect == true)
		{
			ManualGC();
		}
	}
	
	void ManualGC()
	{
		int frames = Time.frameCount;
		
		// Collects on every 30th frame, for example frames 30, 60 and 90.
		if (frames % 30 == 0)
		{
			GC.Collect ();
		}
	}
}
