/*
 * An empty component with no behaviour yet.
 */
using UnityEngine;

public class CarMobileControlls : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
