/*
 * Pickup that fires a pooled "FrozingOrb" from 5 units ahead of itself toward the next waypoint.
 * The orb is tagged with the instance ID of the collider's parent. Start works out the aim point
 * once from TrackData, so it stays fixed afterward.
 */
using UnityEngine;

public class FreezeBonus : BasicBonus
{
    private TrackData trackData;
	private int nextWaypoint;
	private int prevWaypoint;
	private Vector3 nextPosition = Vector3.zero;
	private Vector3 prevPosition = Vector3.zero;
	
	void Awake()
	{
		bonusType =  BonusType.Freeze;
	}
	
	void Start()
	{
		GameObject trackGo = GameObject.Find("TrackData");
		trackData = trackGo.GetComponent<TrackData>();
		
		// using waypoint positions to aim
		nextWaypoint = trackData.NearestForwardWPIndex(transform.position);
		nextPosition = trackData.waypoints[nextWaypoint].position;
		// The waypoint's height is replaced with the pickup's own height, so the orb aims level.
		nextPosition.y = transform.position.y;
		prevWaypoint = trackData.PreviousWPIndex(nextWaypoint);
		prevPosition = trackData.waypoints[prevWaypoint].position;
		
	}
	
	override public void FireEffect(GameObject targetGO)
	{
		GameObject gameObjectOwner = targetGO.transform.parent.gameObject;
	    
	    if (gameObjectOwner != null)
	    {
	        // This is the same parent object whose ID BasicBonus uses to ignore repeat hits.
	        SpawnProjectile(gameObjectOwner.GetInstanceID());
	    }
	}
	
	private void SpawnProjectile(int parentID)
	{
	    var go = ObjectPool.instance.GetObjectForType("FrozingOrb", false);
        if (go != null)
        {
            go.transform.position = transform.position + transform.forward * 5.0f;
            go.transform.LookAt(nextPosition);
            go.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
            
            FrozingOrb fo = go.GetComponent<FrozingOrb>();
            // parentID is set only after Activate has been sent.
            fo.parentID = parentID;
        }
    }	
}
