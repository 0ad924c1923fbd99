/*
 * Captures a screenshot at four times screen resolution when Space is released. It hides its
 * button from the Space press until three seconds after release. That button shows the screen
 * size, and clicking it clears all PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class ScreenshotsMaker : MonoBehaviour
{
	/// <summary>
	/// The counter is static, so each capture gets the next file number across instances.
	/// </summary>
	private static int ind=0;
    private bool disableGui;
	
	private void Update()
	{
		if(Input.GetKeyUp(KeyCode.Space))
		{
			Application.CaptureScreenshot("Screenshot"+ind+".png", 4);
			ind ++;
			StartCoroutine(EnableGui());
		}
		
		if(Input.GetKeyDown(KeyCode.Space))
		{
			disableGui = true;
		}
	}
	
	private void OnGUI()
	{
		if(disableGui)
		{
			return;
		}
		
		if(GUILayout.Button
		   (string.Format("w = {0}, h = {1}", Screen.width, Screen.height)))
        {
            PlayerPrefs.DeleteAll();
        }
	}
	
	private IEnumerator EnableGui()
	{
        yield return new WaitForSeconds(3.0f);
        disableGui = false;
	}
}
