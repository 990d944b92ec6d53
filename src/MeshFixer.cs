/*
 * Declares a MonoBehaviour component type whose Start callback is empty.
 */
using UnityEngine;

public class MeshFixer : MonoBehaviour {

	void Start () {
	}
}
