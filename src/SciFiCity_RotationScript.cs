using UnityEngine;

public class SciFiCity_LookAt : MonoBehaviour 
{
    private Transform myTransform;
    public Transform LookAtTransform;
	
	// Use this for initialization
	void Start () 
	{
        myTransform = gameObject.transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
        myTransform.LookAt(LookAtTransform.position);
	}

}

public class SciFiCity_RotationScript : MonoBehaviour 
{
    private Transform myTransform;
    public float RotationSpeed = 5f;
    private Vector3 currentEulers;
	
	// Use this for initialization
	void Start () 
	{
        myTransform = gameObject.transform;
        currentEulers = myTransform.eulerAngles;
	}
	
	// Update is called once per frame
	void Update () 
	{
        currentEulers.y += (RotationSpeed * Time.deltaTime);
        myTransform.rotation = Quaternion.Euler(currentEulers);
	}
}
