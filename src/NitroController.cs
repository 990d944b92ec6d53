/*
 * Manages a nitro meter from 0 to 1 and a timed auto-nitro boost for a vehicle. Update drains the
 * meter while the button is held and refills it when released. While nitro is active, it raises
 * the car's drag multiplier and the motion blur. AutoNitroUpdate then runs after that logic, and
 * for cars not under player control its multiplier replaces the one just set.
 */
using UnityEngine;

public class NitroController : MonoBehaviour
{
	private void Update()
	{
		if (this.isPressed && this.currentValue > 0f)
		{
			// At the default speeds, a full meter empties in 2 seconds held and refills from empty
			// in 10 seconds released.
			this.currentValue -= this.decreaseSpeed * Time.deltaTime;
			if (this.currentValue < 0f)
			{
				this.currentValue = 0f;
			}
		}
		if (!this.isPressed && this.currentValue < 1f)
		{
			this.currentValue += this.regenerationSpeed * Time.deltaTime;
			if (this.currentValue > 1f)
			{
				this.currentValue = 1f;
			}
		}
		if (this.isPressed && this.currentValue > 0f)
		{
			this.playerCar.dragCoeffMultiplayer = 2.5f;
			if (this.motionBlur != null)
			{
				this.motionBlur.MotionScale = 0.5f;
			}
		}
		else
		{
			this.playerCar.dragCoeffMultiplayer = 1f;
			// Blur is reset only for the player, while it is raised for any car that has
			// motionBlur set.
			if (this.isPlayer && this.motionBlur != null)
			{
				this.motionBlur.MotionScale = 0f;
			}
		}
		this.AutoNitroUpdate();
	}

	public void AutoNitroStart()
	{
		this.AutoNitroTimer = this.AutoNitroTime;
	}

	private void AutoNitroUpdate()
	{
		if (this.AutoNitroTimer > 0f)
		{
			this.AutoNitroTimer -= Time.deltaTime;
			// The boost ramps as a triangle across AutoNitroTime. With 3 s, the timer at 3 gives
			// 0, at 1.5 it gives 1, and at 0 it gives 0 again.
			float halfTime = this.AutoNitroTime / 2f;
			float rampCoeff = 0f;
			if (this.AutoNitroTimer >= halfTime)
			{
				rampCoeff = 1f - (this.AutoNitroTimer - halfTime) / halfTime;
			}
			else
			{
				rampCoeff = 1f - (halfTime - this.AutoNitroTimer) / halfTime;
			}
			if (rampCoeff > 1f)
			{
				rampCoeff = 1f;
			}
			if (rampCoeff < 0f)
			{
				rampCoeff = 0f;
			}
			if (this.isPlayer)
			{
				this.indicator.sliderValue = this.AutoNitroTimer / this.AutoNitroTime;
				float speedRatio = this.playerCar.carSpeed / (this.playerCar.maxSpeed * 0.5f);
				if (speedRatio < 0f)
				{
					speedRatio = 0f;
				}
				if (speedRatio > 1f)
				{
					speedRatio = 1f;
				}
			}
			if (!this.playerCar.ControlledByPlayer)
			{
				// An AI car at its peak gets a multiplier of 1 + 2.5 × 1 = 3.5.
				this.playerCar.dragCoeffMultiplayer = 1f + this.gravityAddition * rampCoeff;
				return;
			}
		}
	}

	private void FixedUpdate()
	{
	}

	public void OnNitroPress()
	{
		this.isPressed = true;
	}

	public void OnNitroRelease()
	{
		this.isPressed = false;
	}

	public SimpleVehicle playerCar;

	public UISlider indicator;

	public float decreaseSpeed = 0.5f;

	public float regenerationSpeed = 0.1f;

	public float currentValue = 1f;

	public Easyflow motionBlur;

	public float FOVAddition = 9f;

	public float gravityAddition = 2.5f;

	public Camera cam;

	public float AutoNitroTime = 3f;

	public float AutonitroBlur = 0.7f;

	private bool isPressed;

	private float AutoNitroTimer;

	public bool isPlayer;
}
