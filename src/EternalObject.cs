/*
 * Looks in the scene for an object with this object's name; if none but this one is found it
 * survives scene loads, and otherwise it destroys itself.
 */
using UnityEngine; 

public class EternalObject : MonoBehaviour 
{
    private GameObject singleObject = null;

    void Awake() 
	{

        if(singleObject == null)
        {
            singleObject = GameObject.Find(gameObject.name);
        }

        GameObject existingObject = GameObject.Find(gameObject.name);

        if (existingObject == null || existingObject == gameObject)
        {
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
