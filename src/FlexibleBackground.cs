/*
 * Scales the object on Awake so x and z keep its texture's width-to-height ratio, adjusted for the
 * screen aspect.
 */
using UnityEngine;

public class FlexibleBackground : MonoBehaviour {

	void Awake () 
    {
        FitToScreen();	
	}
    
    public void FitToScreen()
    {
        if(InterfaceManager.Instance != null)
        {
            Texture tex = GetComponent<Renderer>().material.mainTexture;
            if(tex != null)
            {
                float imageRatio = (float)tex.height / tex.width;
                float scale = 1;
                // A texture wider than the screen is enlarged: 2048x1024 on 1024x768 gives 768 /
                // (1024 * 0.5) = 1.5, so the scale is (1.5, 1, 0.75).
                if((float)tex.width / tex.height > (float)Screen.width / Screen.height)
                {
                    scale = Screen.height / (Screen.width * imageRatio);
                }
                transform.localScale = new Vector3(scale, 1, imageRatio * scale);
            }
        }
    }
}
