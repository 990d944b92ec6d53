/*
 * When the countdown starts, reads purchase flags from PlayerPrefs and applies either the
 * purchased or the basic value to four stats: top speed, manual nitro use time, health, and the
 * damage of every MachineGun in the children. A Godmode purchase turns on all four upgrades
 * without reading their own keys. Components are cached in Awake and used without null checks,
 * apart from weapons.
 */
using UnityEngine;

public class PlayerBallanceSetup : MonoBehaviour
{
    private SimpleVehicle vehicle;
    private ManualNitro manualNitro;
    private CarHealth carHealth;
    private MachineGun[] weapons;

    public float engineBasicValue = 150.0f;
    public float enginePurchasedValue = 180.0f;
    
    public float nitroBasicValue = 8.0f;
    public float nitroPurchasedValue = 16.0f;
    
    public float armorBasicValue = 100.0f;
    public float armorPurchasedValue = 200.0f;
    
    public float gunBasicValue = 5.0f;
    public float gunPurchasedValue = 10.0f;

    /// <summary>
    /// Each key is this prefix plus the enum member's name, for example "purchaseStateArmor".
    /// </summary>
    private string statePrefix = "purchaseState";

    void Awake()
    {
        vehicle = gameObject.GetComponent<SimpleVehicle>();
        if (vehicle == null)
        {
            Debug.LogError("Can't find SimpleVehicle component");
        }

        manualNitro = gameObject.GetComponent<ManualNitro>();
        if (manualNitro == null)
        {
            Debug.LogError("Can't find ManualNitro component");
        }

        carHealth = gameObject.GetComponent<CarHealth>();
        if (carHealth == null)
        {
            Debug.LogError("Can't find CarHealth component");
        }

        weapons = gameObject.GetComponentsInChildren<MachineGun>();
        if (weapons == null)
        {
            Debug.LogError("Can't find any MachineGun component");
        } else if (weapons.Length <= 0)
        {
            // A car with no MachineGun children is only logged. SetupVehicle then applies damage
            // to no guns.
            Debug.LogError("Can't find any MachineGun component");
        }
    }

    public void CountDownStarted()
    {
        SetupVehicle();
    }

    public void SetupVehicle()
    {
        var godmodePurchased = false;
        var nitroPurchased = false;
        var armorPurchased = false;
        var machineGunPurchased = false;
        var enginePurchased = false;

        // Any stored value above zero counts as purchased. A missing key reads as 0.
        if (LoadPurchaseState(PurchaseAliases.Godmode.ToString()) > 0)
        {
            godmodePurchased = true;
        }
             
        if (godmodePurchased)
        {
            nitroPurchased = true;
            armorPurchased = true;
            enginePurchased = true;
            machineGunPurchased = true;
        }
        else
        {
            if (LoadPurchaseState(PurchaseAliases.Nitrous.ToString()) > 0)
            {
                nitroPurchased = true;
            }
            
            if (LoadPurchaseState(PurchaseAliases.Armor.ToString()) > 0)
            {
                armorPurchased = true;
            }
            
            if (LoadPurchaseState(PurchaseAliases.Engine.ToString()) > 0)
            {
                enginePurchased = true;
            }
            
            if (LoadPurchaseState(PurchaseAliases.Machinegun.ToString()) > 0)
            {
                machineGunPurchased = true;
            }
        }
        
        // apply purchases

        // vehicle.fakeMaxSpeed
        if (enginePurchased)
        {
            vehicle.fakeMaxSpeed = enginePurchasedValue;
        }
        else
        {
            vehicle.fakeMaxSpeed = engineBasicValue;
        }
        
        // manualNitro.SetUseTime
        if (nitroPurchased)
        {
            // The use time passed to ManualNitro is 16 when purchased and 8 otherwise.
            manualNitro.SetUseTime(nitroPurchasedValue);
        }
        else
        {
            manualNitro.SetUseTime(nitroBasicValue);
        }
        
        // carHealth.HP_MAX carHealth.HP_CUR
        
        if (armorPurchased)
        {
            carHealth.HP_MAX = armorPurchasedValue;
            // Current HP is also set to the maximum, so every setup starts the car at full health.
            carHealth.HP_CUR = armorPurchasedValue;
        }
        else
        {
            carHealth.HP_MAX = armorBasicValue;
            carHealth.HP_CUR = armorBasicValue;
        }

        // weapons
        
        if (weapons != null)
        {
            foreach (var w in weapons)
            {
                if (machineGunPurchased)
                {
                    // Every gun gets the same damage value.
                    w.damage = gunPurchasedValue;
                }
                else
                {
                    w.damage = gunBasicValue;
                }
            }
        }
        
    }

    private int GetNextRaceNumber()
    {
        var result = PlayerPrefs.GetInt("NextRaceNumber", 1);
        return result;
    }

    /// <summary>
    /// Returns 0 for a purchase that was never stored.
    /// </summary>
    private int LoadPurchaseState(string purchaseName)
    {
        var result = PlayerPrefs.GetInt(statePrefix + purchaseName, 0);
        return result;
    }
    
    private enum PurchaseAliases
    {
        Godmode,
        Nitrous,
        Armor,
        Machinegun,
        Engine,
        PurchaseAliasesCount
    }
}
