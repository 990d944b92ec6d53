/*
 * An empty component whose Start does nothing, so it adds no behaviour.
 */
using UnityEngine;

public class GameFadeScreen : MonoBehaviour
{
	void Start()
	{
	}
}
