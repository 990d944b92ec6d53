/*
 * Holds a car's paint textures and applies one to the first child and to each of that child's
 * direct children. In the Store scene it also turns the car slightly every frame.
 */
using UnityEngine;


public class CustomCars : MonoBehaviour {
	public Texture2D[] MyColours;
	private int ind=  0;
	public int MyPrice = 0;


	void Awake()
	{
	}
	
	// Update is called once per frame
	void Update () {
		if(Application.loadedLevelName == "Store")
		{
			transform.Rotate(new Vector3(0,0.2f,0));
		}
	}

	public void NextColour()
	{
				
		// Cycles back to zero after the last texture, e.g. with 3 textures index 2 goes to 0.
		ind  = (ind +1) % (MyColours.Length);
		int childCount = transform.GetChild(0).childCount;
		transform.GetChild(0).renderer.material.mainTexture = MyColours[ind];
		
		for(int i=0;i < childCount;i++)
		{
			
			transform.GetChild(0).GetChild(i).transform.renderer.material.mainTexture = MyColours[ind];
			
		}
		
		// This saved index is the one CarsCustomization reads back to paint the car.
		PlayerPrefs.SetInt("MyColour",ind);
	}


	/// <summary>
	/// The index must be within MyColours.
	/// </summary>
	public void SetMyTexture(int ind)
	{
		int childCount = transform.GetChild(0).childCount;
		transform.GetChild(0).renderer.material.mainTexture = MyColours[ind];
		
		for(int i=0;i < childCount;i++)
		{
			
			transform.GetChild(0).GetChild(i).transform.renderer.material.mainTexture = MyColours[ind];
			
		}


	}


}
