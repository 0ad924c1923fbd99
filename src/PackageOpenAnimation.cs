/*
 * Plays a package-opening sequence as a coroutine. It fades the overlay to 80% black over one
 * second, shows the animation quad on its first frame for a second, steps through the frames at
 * 0.15 s each, then waits three more seconds so a caller yielding on it resumes only after that.
 * Awake hides the animation and makes the fade fully transparent beforehand. The fade and the last
 * frame are left showing when the coroutine ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PackageOpenAnimation : MonoBehaviour 
{
    //попапчики, серый фейд и анимация
    public GameObject fade;    
    public GameObject animation;

    private void Awake()
    {
        animation.SetActive(false);
        fade.GetComponent<Renderer>().material.color = new Color(0f,0f,0f,0f);
    }
    
    public IEnumerator Play (List<Texture> frames)
    {
        yield return new WaitForEndOfFrame();
        iTween.ColorTo(fade, iTween.Hash("color", new Color(0f,0f,0f,0.8f), "time", 1f, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds (1f);
        animation.SetActive(true);
        animation.GetComponent<Renderer>().material.mainTexture = frames[0];
        yield return new WaitForSeconds(1f);
        // With twelve frames, the whole sequence takes about 1 + 1 + 1.8 + 3 = 6.8 seconds after
        // the first frame ends.
        foreach (Texture frame in frames)
        {
            animation.GetComponent<Renderer>().material.mainTexture = frame;
            yield return new WaitForSeconds(0.15f);
        }

        yield return new WaitForSeconds(3f);
       
    }        
}
