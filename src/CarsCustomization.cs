/*
 * Shows the one car object that matches the saved selection and paints it with the saved colour
 * index through its CustomCars component.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarsCustomization : MonoBehaviour {
	private static Dictionary<string,int> dl;

	public GameObject[] Cars;
	// Use this for initialization
	void Start () {
		// With nothing saved, Car1 and colour 0 are used; a name outside Car1 to Car7 leaves every
		// car untouched.
		string SelctedCar = PlayerPrefs.GetString("SelectedCar","Car1");
		int MyColour  = PlayerPrefs.GetInt("MyColour",0);
		switch(SelctedCar)
		{
		// Each CarN maps to Cars[N-1], so the array must be filled in car-number order.
		case"Car1":
			Cars[0].SetActive(true);
			Cars[0].GetComponent<CustomCars>().SetMyTexture(MyColour);
			break;
		case"Car2" : 
			Cars[1].SetActive(true);
			Cars[1].GetComponent<CustomCars>().SetMyTexture(MyColour);
			break;
		case"Car3":
			Cars[2].SetActive(true);
			Cars[2].GetComponent<CustomCars>().SetMyTexture(MyColour);
			break;
		case"Car4":
			Cars[3].SetActive(true);
			Cars[3].GetComponent<CustomCars>().SetMyTexture(MyColour);
			break;
		case"Car5":
			Cars[4].SetActive(true);
			Cars[4].GetComponent<CustomCars>().SetMyTexture(MyColour);
			break;
		case"Car6":
			Cars[5].SetActive(true);
			Cars[5].GetComponent<CustomCars>().SetMyTexture(MyColour);
			break;
		case"Car7":
			Cars[6].SetActive(true);
			Cars[6].GetComponent<CustomCars>().SetMyTexture(MyColour);
			break;
		}

	}

	// Update is called once per frame
	void Update () {
	
	}
}
