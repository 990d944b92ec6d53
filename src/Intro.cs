/*
 * Counts game starts in the Terms pref and plays a timed hint sequence on the first two. Four main
 * UI objects are hidden, the intro images come in at 5 seconds and the UI returns 2 seconds later.
 * Boost hints follow at 8 seconds and shoot hints at 11, with their arrows shown for 5 seconds
 * each.
 */
using UnityEngine;

public class Intro : MonoBehaviour {

	public MybuttonTween Intro1;
	public MybuttonTween Intro2;
	public MybuttonTween Boost;
	public MybuttonTween Shoot;

	public GameObject[] MainUI;

	// Use this for initialization
	void Start () {
		int Terms = PlayerPrefs.GetInt("Terms",0);
		Terms = Terms + 1;
		PlayerPrefs.SetInt("Terms",Terms);
		// The count is raised before the test, so stored 0 and 1 become 1 and 2 and play the
		// hints. From the third start on, the UI stays as the scene set it. MainUI needs at least
		// four entries.
		if (Terms<3) 
		{
			Invoke("MainM",5);
				
			MainUI[0].SetActive(false);
			MainUI[1].SetActive(false);
			MainUI[2].SetActive(false);
			MainUI[3].SetActive(false);
			Invoke("Booster",8);
			Invoke("Shooter",11);
		}
		
	}
	
	void MainM () 
	{
		Intro1.InfoIMGCome();
		Intro2.InfoIMGCome();
		Invoke("ApearMain",2);
	}
	void ApearMain () 
	{
		MainUI[0].SetActive(true);
		MainUI[1].SetActive(true);
		MainUI[2].SetActive(true);
		MainUI[3].SetActive(true);
	}
	void Booster () 
	{
		Boost.InfoIMGCome();
		Invoke("BoosterArrowStart",0.1f);
	}
	void BoosterArrowStart () 
	{
		Boost.transform.GetChild(0).GetComponent<MybuttonTween>().arrowCome(true);
		Invoke("BoosterArrowEnd",5);
	}
	void BoosterArrowEnd () 
	{
		Boost.transform.GetChild(0).GetComponent<MybuttonTween>().arrowCome(false);		
	}
	void Shooter () 
	{
		Shoot.InfoIMGCome();
		Invoke("ShooterArrowStart",0.1f);
	}
	void ShooterArrowStart () 
	{
		Shoot.transform.GetChild(0).GetComponent<MybuttonTween>().arrowCome(true);
		Shoot.transform.GetChild(1).GetComponent<MybuttonTween>().arrowCome(true);
		Invoke("ShooterArrowEnd",5);
	}
	void ShooterArrowEnd () 
	{
		Shoot.transform.GetChild(0).GetComponent<MybuttonTween>().arrowCome(false);	
		Shoot.transform.GetChild(1).GetComponent<MybuttonTween>().arrowCome(false);	
	}

	void Update () {
	
	}
}
