// Stand-in for the Easyflow motion-blur image effect: it holds its MotionScale; nothing is drawn.
using UnityEngine;

public class Easyflow : MonoBehaviour
{
	public float MotionScale;
}
