/*
 * Floating nameplate that follows a target from the game view onto the UI camera. OnRenderObject
 * shows it only while the target is in front of the game camera and within range. It fades and
 * shrinks the plate with distance, tints the foreground from the slider value and snaps its
 * position to whole units. Activate and Deactivate toggle the child objects through Show and Hide.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Unit HUD")]
public class UnitHUD : MonoBehaviour
{
	public UISprite foregroundSprite;
	public UISprite backgroundSprite;
	public UILabel nameLabel;
	public Transform target;

	Transform mTrans;
	Camera mGameCam, mUICam;
	Vector3 mPos;
	bool mVisible = false;
	public bool enabled = false;

	public UISprite foreground;
	public int currentCarPlace = 10;
	UISlider slider;

	private Vector3 currentPos = Vector3.zero;
	private float maxDistance = 150.0f;
	public float translateSpeed = 2.0f;
	public float heighOffset = 0.0f;

	public bool isStatic = false;

	private float previousSliderValue = -1.0f;

	private Color orangeColor = Color.white;

	void Start ()
	{
		// Without a target there is nothing to follow, so the HUD removes itself.
		if (target == null)
		{
			Destroy(gameObject);
			return;
		}

		mTrans = transform;
		slider = gameObject.GetComponent<UISlider>();
		mGameCam = Camera.mainCamera;
		GameObject Camera2D = GameObject.Find("2D Camera");
		mUICam = Camera2D.GetComponent<Camera>();

		Hide();

		previousSliderValue = slider.sliderValue;
	}

	void FixedUpdate() {

	}

	/// <summary>
	/// Sets the draw depth of all three widgets to the car's place; does nothing if any of them is
	/// unset.
	/// </summary>
	void UpdateElementsDepth() {

		if(foregroundSprite == null || backgroundSprite == null || nameLabel == null) {
			return;
		}

		foregroundSprite.depth = currentCarPlace;
		backgroundSprite.depth = currentCarPlace;
		nameLabel.depth = currentCarPlace;
	}

	void OnRenderObject() {
		if(isStatic) {
			return;
		}
		if(mGameCam == null) {
			return;
		}
		float alpha = 0.25f;
		bool isOnScreen = IsOnScreen();
		if(isOnScreen) {
			float realDistance = Vector3.Distance(target.transform.position, mGameCam.transform.position);
			// Alpha falls with distance and is floored at 0.25: 60 units gives 0.6, and 150 or
			// more gives 0.25.
			alpha = 1.0f - realDistance / maxDistance;
			if(alpha < 0.25f) {
				alpha = 0.25f;
			}
			if(!enabled) {
				Activate();
			}
		}
		else if (enabled) {
			Deactivate();
		}

		if(!enabled) {
			return;
		}

		if(isOnScreen) {
			if(slider.sliderValue != previousSliderValue) {
				previousSliderValue = slider.sliderValue;
				// The colour is orangeColor at 0.5 and white at both 0 and 1.
				if(slider.sliderValue >= 0.5f) {
					foreground.color = Color.Lerp(orangeColor, Color.white, (previousSliderValue - 0.5f )/ 0.5f);
				}
				else {
					foreground.color = Color.Lerp(Color.white, orangeColor, previousSliderValue / 0.5f);
				}
			}
			Vector3 pos1 = target.position;
			// Projects the target through the game camera's viewport into the UI camera's world
			// space.
			Vector3 pos2 = Camera.main.WorldToViewportPoint(pos1);
			mPos = mUICam.ViewportToWorldPoint(pos2);
			mPos.y += 0.25f*alpha + heighOffset;
			transform.localScale = Vector3.one * alpha;

			transform.position = mPos;
			
			pos2 = mTrans.localPosition;
			// Rounds local x and y to whole units and flattens z onto the UI plane.
			pos2.x = Mathf.RoundToInt(pos2.x);
			pos2.y = Mathf.RoundToInt(pos2.y);
			pos2.z = 0f;
			mTrans.localPosition = pos2;
		}
		else {
			Deactivate();
		}
	}


	public bool IsOnScreen() {
		bool returnValue = false;

		Vector3 viewportPoint = mGameCam.WorldToViewportPoint(target.position);

		// Visible only between 5 and maxDistance units in front of the camera and strictly inside
		// the viewport.
		returnValue = (viewportPoint.z > 5.0f && viewportPoint.z < maxDistance &&
		    viewportPoint.x >0f && viewportPoint.x < 1f &&
		    viewportPoint.y >0f && viewportPoint.y < 1f);

		return returnValue;
	}


	public void Activate() {
		if(mGameCam==null) {
			return;
		}
		if(!IsOnScreen()) {
			return;
		}
		enabled = true;
		Show();
	}

	public void Deactivate() {
		enabled = false;
		Hide();
	}

	public void Hide() {
		foreach(Transform child in transform) {
			child.gameObject.SetActive(false);
		}
	}

	public void Show() {
		foreach(Transform child in transform) {
			child.gameObject.SetActive(true);
		}
	}
}
