/*
 * Gives a car a timed protective shield: activation shows the ShieldEffect child and makes the
 * car's CarHealth invulnerable, and a coroutine turns both off after shieldTime seconds. Respawn
 * and restart messages end the shield at once. Start must run before any activation, because it
 * caches the health component and the effect object and hides the effect. Only the player's car
 * posts the shield notification.
 */
using System.Collections;
using UnityEngine;

public class CarEffects : MonoBehaviour
{
    private CarHealth health;
    private GameObject shieldEffectObject;
    public bool isPlayer = false;

    public float shieldTime = 10; 

    public string shieldActivatedNotification = "PlayerShieldActivated";

    private void Start()
    {
        health = gameObject.GetComponent<CarHealth>();

        shieldEffectObject = transform.FindChild("Effects").FindChild("ShieldEffect").gameObject;
        shieldEffectObject.SetActive(false);
    }

    public void OnRespawn()
    {
        DeActivateEnergyShield();
    }

    public void OnRestart()
    {
        DeActivateEnergyShield();
    }

    public void EnergyShieldActivated()
    {
        ActivateEnergyShield();
    }

    private void ActivateEnergyShield()
    {
        if (isPlayer)
        {
            NotificationCenter.DefaultCenter.PostNotification(this, shieldActivatedNotification);
            int shieldsTime = PlayerPrefs.GetInt("shields", 0);
            PlayerPrefs.SetInt("shields", shieldsTime + 1);
        }

        shieldEffectObject.SetActive(true);
        health.invulnerable = true;

        // A renewed shield restarts the timer, so it lasts a whole shieldTime again.
        StopCoroutine("TrackShieldTime");
        StartCoroutine("TrackShieldTime");
    }

    private IEnumerator TrackShieldTime()
    {
        yield return new WaitForSeconds(shieldTime);
        DeActivateEnergyShield();
    }

    private void DeActivateEnergyShield()
    {
        shieldEffectObject.SetActive(false);
        health.invulnerable = false;
    }
}
