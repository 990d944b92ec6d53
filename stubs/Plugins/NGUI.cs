// Stand-in for the NGUI 2 user-interface library: widgets that hold their text, colour, depth and
// values, buttons that forward clicks and presses as messages, sliders and inputs that report to
// their receivers, tweens that run over their duration, and NGUITools' activation helpers.
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget { }

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	[SerializeField] float rawValue = 1f;

	/// <summary>A change is sent to the receiver's functionName with the new value.</summary>
	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == rawValue) return;
			rawValue = v;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public bool selected;
	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			if (label != null) label.text = mText;
		}
	}

	/// <summary>What pressing Enter does: the text goes to the receiver (this object when none).</summary>
	public void Submit()
	{
		var receiver = eventReceiver != null ? eventReceiver : gameObject;
		receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

	void OnPress(bool isPressed)
	{
		if (enabled && (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease)) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
}

public class UIStretch : MonoBehaviour { }

/// <summary>Runs from its start to its end over the duration once played; Play(false) runs back.</summary>
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	[SerializeField] float factor;
	float direction = 1f;

	public void Reset()
	{
		factor = direction < 0f ? 1f : 0f;
		Sample(factor);
	}

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	void Update()
	{
		factor = Mathf.Clamp01(factor + direction * Time.deltaTime / Mathf.Max(duration, 0.0001f));
		Sample(factor);
		if (direction > 0f && factor >= 1f || direction < 0f && factor <= 0f) enabled = false;
	}

	protected abstract void Sample(float t);
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	protected override void Sample(float t)
	{
		var widget = GetComponentsInChildren<UIWidget>(true).FirstOrDefault();
		if (widget != null) widget.alpha = Mathf.Lerp(from, to, t);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void Sample(float t) { transform.localScale = Vector3.Lerp(from, to, t); }
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void Sample(float t) { transform.localPosition = Vector3.Lerp(from, to, t); }
}

public static class NGUITools
{
	/// <summary>Turning on turns on the object and all its children; turning off turns off the
	/// object, which hides its children with it.</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		go.SetActive(state);
		if (state)
			foreach (Transform child in go.transform) SetActive(child.gameObject, true);
	}

	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }

	public static Camera FindCameraForLayer(int layer)
	{
		return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && (c.cullingMask & (1 << layer)) != 0);
	}
}
