using UnityEngine;

public class NitroController : MonoBehaviour
{
	private void Update()
	{
		if (this.isPressed && this.currentValue > 0f)
		{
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
			float num = this.AutoNitroTime / 2f;
			float num2 = 0f;
			if (this.AutoNitroTimer >= num)
			{
				num2 = 1f - (this.AutoNitroTimer - num) / num;
			}
			else
			{
				num2 = 1f - (num - this.AutoNitroTimer) / num;
			}
			if (num2 > 1f)
			{
				num2 = 1f;
			}
			if (num2 < 0f)
			{
				num2 = 0f;
			}
			if (this.isPlayer)
			{
				this.indicator.sliderValue = this.AutoNitroTimer / this.AutoNitroTime;
				float num3 = this.playerCar.carSpeed / (this.playerCar.maxSpeed * 0.5f);
				if (num3 < 0f)
				{
					num3 = 0f;
				}
				if (num3 > 1f)
				{
					num3 = 1f;
				}
			}
			if (!this.playerCar.ControlledByPlayer)
			{
				this.playerCar.dragCoeffMultiplayer = 1f + this.gravityAddition * num2;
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
