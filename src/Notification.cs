using UnityEngine;

public class Notification : MonoBehaviour {
public UILabel MyLabel;
private bool Move;
// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void MyText(string message){
		MyLabel.text=message;
		Move=true;
		Invoke("Disapear",1);
	}
	
	void Disapear(){
		this.gameObject.SetActive(false);
	}
}
