/*
 * Slides its own GameObject in local space with 0.7-second elastic iTween moves. Buttons move
 * between the Come and Go heights, an info image moves to InfoCome and back to InfoGo after 3
 * seconds, and an arrow alternates between two positions every half second while arrowCome has
 * enabled it. RemoveBtn and ApearBtn also move every object in Others, each of which must carry
 * this component.
 */
using UnityEngine;

public class MybuttonTween : MonoBehaviour {
	public float Wait;
	public int Come;
	public int Go;
	public GameObject[] Others;
	private float arTimer=0;
	public Vector3 InfoCome;
	public Vector3 InfoGo;
	public Vector3 ArrowDir1;
	public Vector3 ArrowDir2;
	private int r=0;
	private bool isArrowMoving=false;
			// Use this for initialization
	void Start () {
		// Buttons slide in on their own only in the MainMenu scene.
		if(Application.loadedLevelName == "MainMenu"){
			ComeBtn();
		}
	
	}
	// Update is called once per frame
	void Update () {
		if(isArrowMoving){
			arTimer+=Time.deltaTime;
			if(arTimer>=0.5f){
				// The timer resets to 0 rather than subtracting 0.5, so any time beyond the
				// threshold is dropped.
				arTimer=0f;
				Arrow();
			}
		}
	}
	
	public void RemoveBtn(){
		GoBtn();
		for(int i=0;i<Others.Length;i++){
			// Calls the _FromOther variant so that peers listing each other in Others don't call
			// back and loop.
			Others[i].GetComponent<MybuttonTween>().RemoveBtn_FromOther();
		}
	}
	
	public void RemoveBtn_FromOther(){
		GoBtn();
	}
	
	public void ApearBtn(){
		ComeBtn();
		for(int i=0;i<Others.Length;i++){
			Others[i].GetComponent<MybuttonTween>().ApearBtn_FromOther();
		}
	}
	
	public void ApearBtn_FromOther(){
		ComeBtn();
	}
	void ComeBtn(){
		// Only y is set, so the button's local x and z stay where they are.
		iTween.MoveTo(gameObject,iTween.Hash("y",Come,"islocal",true,"easetype",iTween.EaseType.easeOutElastic,"time",0.7f));
	}
	void GoBtn(){
		iTween.MoveTo(gameObject,iTween.Hash("y",Go,"islocal",true,"easetype",iTween.EaseType.easeOutElastic,"time",0.7f));
	}
	
	public void InfoIMGCome (){
		iTween.MoveTo(gameObject,iTween.Hash("position",InfoCome,"islocal",true,"easetype",iTween.EaseType.easeOutElastic,"time",0.7f));
		Invoke("InfoIMGGo",3);
	}
	void InfoIMGGo (){
		iTween.MoveTo(gameObject,iTween.Hash("position",InfoGo,"islocal",true,"easetype",iTween.EaseType.easeOutElastic,"time",0.7f));
	}
	
	public void Arrow(){
		// r alternates 1, 0, 1… starting from 0, so the first call moves to ArrowDir2.
		r=(r+1)%2;
		if(r==0){
			iTween.MoveTo(gameObject,iTween.Hash("position",ArrowDir1,"islocal",true,"easetype",iTween.EaseType.easeOutElastic,"time",0.7f));
		}
		else{
			iTween.MoveTo(gameObject,iTween.Hash("position",ArrowDir2,"islocal",true,"easetype",iTween.EaseType.easeOutElastic,"time",0.7f));
		}
		
	}
	
	public void arrowCome(bool moving){
		isArrowMoving=moving;
	}
	
}
