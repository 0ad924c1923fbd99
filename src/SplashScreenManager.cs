/*
 * Shows a splash object for three seconds, sizes the orthographic camera and stores screen values
 * in Vars, then loads the main scene and fades the object's alpha out; the object survives the
 * load so the fade finishes over the new scene, and is destroyed when it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SplashScreenManager : MonoBehaviour {

    private const float SPLASH_TIME = 3;
    private const float FADE_TIME = 2;

	// Use this for initialization
	void Start () 
    {
        Vars.MainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();


        // Without this the fade coroutine would end with the splash scene when the main scene
        // loads.
        DontDestroyOnLoad(gameObject);

        Resize();

        StartCoroutine(ShowSplashScreen());
	}

    public void Resize()
    {
        // Screen-space width of one world unit: the x distance from -0.5 to 0, doubled; divided by
        // Screen.width it becomes the orthographic size.
        float width = (Vars.MainCamera.WorldToScreenPoint(Vector3.zero).x -
            Vars.MainCamera.WorldToScreenPoint(new Vector3(-0.5f, 0, 0)).x) * 2;
        float scale = width / Screen.width;
        Vars.MainCamera.orthographicSize = scale;
        
        // World y of the screen's bottom edge; twice its absolute value is the visible height when
        // the camera is centred on y=0.
        float yOfBorders = Vars.MainCamera.ScreenToWorldPoint(Vector3.zero).y;
        Vars.ScreenHeight = Mathf.Abs(yOfBorders * 2);
    }

    private IEnumerator ShowSplashScreen()
    {
        // Y is kept at 0.1 so the splash lies flat, with its width on X and its height on Z.
        gameObject.transform.localScale = new Vector3(
            MainMenu.SplashWidth, 0.1f, MainMenu.SplashHeight);
        yield return new WaitForSeconds(SPLASH_TIME);

        Application.LoadLevel("Camouflage_Unity");

        Color startColor = GetComponent<Renderer>().material.color;
        Color targerColor = new Color(startColor.r, startColor.g, startColor.b, 0);

        float time = FADE_TIME;
        while (time > 0)
        {
            time -= Time.deltaTime;

            yield return new WaitForEndOfFrame();
        
            // Lerp clamps t to 0..1, so with time counting down from 2 the alpha stays full for
            // the first second, then drops to 0 over the last.
            GetComponent<Renderer>().material.color = 
                Color.Lerp(targerColor, startColor, time);
        }

        Destroy(gameObject);
    }
}
