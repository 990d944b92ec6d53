/*
 * Spins the object one degree around its local X axis every frame, so its speed depends on the
 * frame rate.
 */
using UnityEngine;

public class CustomWheels : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		base.transform.Rotate(new Vector3(1f, 0f, 0f));
	}
}
