/*
 * When the countdown starts, sets a bot's top speed from the saved next race number. The same
 * value goes to both the distance controller's real speed and the vehicle's fake max speed.
 */
using UnityEngine;

public class BotParamsSetup : MonoBehaviour
{
    private SimpleVehicle vehicle;
    private BotDistanceController distanceController;
    private float startSpeed = 160.0f;
    private float endSpeed = 230.0f;
    
    
    private float speedDeviation = 0.15f;

    public bool debugFirstLevel = false;
    
    void Awake()
    {
        vehicle = gameObject.GetComponent<SimpleVehicle>();
        if (vehicle == null)
        {
            Debug.LogError("Can't find SimpleVehicle component");
        }

        distanceController = gameObject.GetComponent<BotDistanceController>();
        if (distanceController == null)
        {
            Debug.LogError("Can't find BotDistanceController component");
        }
    }

    public void CountDownStarted()
    {
        SetupVehicle();
    }

    public void SetupVehicle()
    {
        if (vehicle == null)
        {
            Debug.LogError("Can't find SimpleVehicle component");
            return;
        }

        int raceNumber = GetNextRaceNumber();
        

        var expValue = GetExpValue(raceNumber, startSpeed, endSpeed);
        distanceController.maxRealSpeed = expValue;
        vehicle.fakeMaxSpeed = expValue;
    }

    /// <summary>
    /// Speed curve by race number. Level 1 gives minVal (160). Levels below 6 give 150 + 10·level
    /// (2 gives 170, 5 gives 200). From 6 it gives maxVal − minVal/(level+1) (6 gives about 207.1),
    /// rising toward 230.
    /// </summary>
    private float GetExpValue(int level, float minVal, float maxVal)
    {
        float expValue;
        
        if (level == 1)
        {
            expValue = minVal;
        }
        else
        {
            if (level < 6)
            {
                expValue = 150 + 10*level;
            }
            else
            {
                expValue = maxVal - minVal / (level + 1);
            }
        }
        
        return expValue;
    }
    
    private int GetNextRaceNumber()
    {
        if (debugFirstLevel)
        {
            return 1;
        }
        
        // A missing key counts as race 1.
        var result = PlayerPrefs.GetInt("NextRaceNumber", 1);
        return result;

    }
}
