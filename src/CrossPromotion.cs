/*
 * Pulses a picture with alternating iTween scale tweens on a one-second timer; button handlers
 * open store pages or hide the banner.
 */
using UnityEngine;

public class CrossPromotion : MonoBehaviour
{
	public GameObject Pic;
	/// <summary>
	/// Starts true, so the first Anim call flips it and shrinks the picture first.
	/// </summary>
	bool alter = true;
	// Use this for initialization
	void Start ()
	{
		// Repeats every second, matching each one-second tween.
		InvokeRepeating("Anim", 1, 1);


	}

	void Anim()
	{
		alter = !alter;
		if (alter)
		{
			
			iTween.ScaleTo(Pic.gameObject, iTween.Hash("scale", Vector3.one, "islocal",
			                                           true, "easetype", iTween.EaseType.easeOutCubic, "time", 1f));
			
		}
		else
		{
			// Z stays 1; only width and height shrink, to 30 percent.
			iTween.ScaleTo(Pic.gameObject, iTween.Hash("scale", new Vector3(0.3f,0.3f,1), "islocal",
			                                           true, "easetype", iTween.EaseType.easeOutCubic, "time", 1f));
		}
		
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}


	public void Cross_MainMenu()
	{
	    Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.promogame1");
	}
	
	public void Cross_Store1()
	{
	    Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.promogame2");
	}

	public void Cross_Store2()
	{
	    Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.promogame3");
	}
	
	// Cancel Promotion
	public void CancelPromo(){
		// Hides the banner rather than destroying it.
		gameObject.SetActive(false);
	}
	
	
}
