/*
 * Shows the current package's completion picture behind a white flash and waits for a tap before
 * hiding it. Show is a coroutine: it fades a white overlay in, reveals the picture and label, and
 * fades the overlay out. It then waits until OnClick, raised by clickHandler, sets isClicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CompletePackageScreen : MonoBehaviour 
{
    private const float FADE_SPEED = 1f;

    public GameObject label;
    public GameObject background;
    public GameObject fade;
	public TouchManager clickHandler;
	
	private bool isClicked;

    void Awake()
    {
        // The fade's higher render queue draws it after, and so over, the background.
        this.background.GetComponent<Renderer>().material.renderQueue = 3001;
        this.fade.GetComponent<Renderer>().material.renderQueue = 3011;
		this.clickHandler.Click += OnClick;
    }

    public IEnumerator Show()
    {
		// Cleared first so a tap from an earlier showing doesn't end this one at once.
		isClicked = false;
        this.background.GetComponent<Renderer>().material.mainTexture = Vars.CurrentPackage.CompleteTexture;
        this.background.SetActive(false);
        this.label.SetActive(false);
        this.fade.SetActive(true);

        // Fade in
        float t = 0f;
        Color fadeColor = new Color(1f, 1f, 1f, 0f);
        // With FADE_SPEED 1, each fade lasts about one second. t may pass 1 here, which Lerp
        // clamps.
        while (t < 1f)
        {
            this.fade.GetComponent<Renderer>().material.color = Color.Lerp(fadeColor, Color.white, t);
            t += FADE_SPEED * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Reveal picture and text
        this.background.SetActive(true);
        this.label.SetActive(true);

        // Fade out
        while (t > 0f)
        {
			this.fade.GetComponent<Renderer>().material.color = Color.Lerp(fadeColor, Color.white, t);
            t -= FADE_SPEED * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        this.fade.SetActive(false);
		
		while (isClicked == false)
		{
			yield return new WaitForEndOfFrame();
		}
		this.background.SetActive(false);
		this.label.SetActive(false);
    }
	
	void OnClick()
	{
		isClicked = true;
	}
}
