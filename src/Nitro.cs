/*
 * Pickup that acts on the car root two levels above the collider. A bot's automatic nitro is
 * started, or the player's manual nitro is refilled by playerRegenerationPersents.
 */
using UnityEngine;

public class Nitro : BasicBonus
{
    public float playerRegenerationPersents = 15.0f;

    
    void Awake()
	{
		bonusType =  BonusType.Nitro;
	}

    public override void FireEffect(GameObject targetGO)
    {
        var carRoot = targetGO.transform.parent.parent;
        
        SimpleVehicle sv = carRoot.GetComponent<SimpleVehicle>();
        if (sv == null)
        {
            return;
        }
        
        // check if ownerGO is player (ManualNitro) or bot (AutoNitro)
        if (!sv.ControlledByPlayer)
        {
            // Looked up by type name. If the component is absent, nothing happens.
            NitroController nc = (NitroController)carRoot.GetComponent("NitroController");
            if (nc != null)
            {
                nc.AutoNitroStart();
            }
        }
        else
        {
            ManualNitro mn = (ManualNitro)carRoot.GetComponent("ManualNitro");
            if (mn != null)
            {
                mn.RegeneratePersents(playerRegenerationPersents);
            }
        }
    }
}
