/*
 * Pressing L saves a screenshot under the first screenshotN.png name, counting up, for which
 * File.Exists finds no file.
 */
using UnityEngine;
using System.IO;

public class TakeScreenshot : MonoBehaviour {
	
	int screenshotCount;
	
	void Update () {
		if (Input.GetKeyDown("l")){
			string fileName;
			do {
				screenshotCount++;
				fileName = "screenshot" + screenshotCount + ".png"; 
			} while (File.Exists(fileName));
			Application.CaptureScreenshot(fileName);
		}
	}
}
