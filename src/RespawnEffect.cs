/*
 * An empty marker component with no behaviour.
 */
using UnityEngine;

public class RespawnEffect : MonoBehaviour
{
}
