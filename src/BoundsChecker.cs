/*
 * Draws a white wire box around the renderer's bounds while the object is selected in the editor;
 * Start recalculates the mesh bounds and turns off occlusion culling on the main camera.
 */
using UnityEngine;

public class BoundsChecker : MonoBehaviour {
	private Mesh mesh;
	// Use this for initialization
	void Start () {
		mesh = gameObject.GetComponent<MeshFilter>().mesh;
		mesh.RecalculateBounds();
		float[] layers = new float[32];
		for(int i=0; i<20; i++) {	
			layers[i]=0;
		}
		Camera.main.useOcclusionCulling = false;
	}
		

	void OnDrawGizmosSelected () {
		Vector3 center = renderer.bounds.center;
		float radius = renderer.bounds.extents.magnitude;

		Gizmos.color = Color.white;
		// Draw extents
		Gizmos.DrawWireCube(center, transform.renderer.bounds.size);
	}

	void Update () {
	
	}

	void OnBecameInvisible() {
		if(gameObject.active) {
		}
	}
}
