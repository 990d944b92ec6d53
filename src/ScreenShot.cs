/*
 * Pressing K runs a coroutine that waits until the frame has rendered and copies the screen into a
 * texture. One frame later it encodes that texture to PNG and writes it next to the data folder.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class ScreenShot : MonoBehaviour {

	int count = 0;
	
	void Update () {
		if (Input.GetKeyDown("k")){
			StartCoroutine (ScreenshotEncode ());
		}
	}
	
	IEnumerator ScreenshotEncode () {
		// wait for graphics to render
		yield return new WaitForEndOfFrame();
		
		// create a texture to pass to encoding
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		
		// put buffer into texture
		texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
		texture.Apply();
		
		// split the process up--ReadPixels() and the GetPixels() call inside of the encoder are both pretty heavy
		yield return 0;

		byte[] bytes = texture.EncodeToPNG();
		// The "/../" moves the file up one level from dataPath. count starts at 0 in each run, so
		// a file with the same number is overwritten.
		System.IO.File.WriteAllBytes(Application.dataPath + "/../testscreen-" + count + ".png", bytes);
		count++;
		
		Object.DestroyObject(texture);

	}
}
