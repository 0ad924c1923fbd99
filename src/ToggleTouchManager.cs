/*
 * Two-state touch button built on TouchManager: a click flips isToggled, and the texture pairs
 * show the state, normal when idle and selected while pressed. The toggled state shows the Off
 * textures and the untoggled state the On textures; setting IsToggled from code swaps the texture
 * but raises no Click.
 */
using UnityEngine;

public class ToggleTouchManager : TouchManager
{
    public bool IsToggled
    {
        get { return isToggled; }
        set
        {
            isToggled = value;
            if (isToggled && normalOffTexture != null)
            {
                GetComponent<Renderer>().material.mainTexture = normalOffTexture;
            }
            else if (!isToggled && normalOnTexture != null)
            {
                GetComponent<Renderer>().material.mainTexture = normalOnTexture;
            }

        }
    }
    public Texture normalOnTexture;
    public Texture selectedOnTexture;

    public Texture normalOffTexture;
    public Texture selectedOffTexture;

    private bool isToggled;

    protected override void FingerBegin(TouchArgs touch)
    {
        // The base runs first and may apply selectedTexture; the selected texture for the current
        // state then replaces it.
        base.FingerBegin(touch);

        if (isToggled && selectedOffTexture != null)
        {
            GetComponent<Renderer>().material.mainTexture = selectedOffTexture;
        }
        else if (!isToggled && selectedOnTexture != null)
        {
            GetComponent<Renderer>().material.mainTexture = selectedOnTexture;
        }
    }

    protected override void FingerMove(TouchArgs touch)
    {
        base.FingerMove(touch);

        // Once a drag past clickEps has cancelled the click, the normal texture for the current
        // state returns.
        if (isClick == false)
        {
            if (isToggled && normalOffTexture != null)
            {
                GetComponent<Renderer>().material.mainTexture = normalOffTexture;
            }
            else if (!isToggled && normalOnTexture != null)
            {
                GetComponent<Renderer>().material.mainTexture = normalOnTexture;
            }
        }
    }

    protected override void FingerEnd(TouchArgs touch)
    {
        // Flipped before the base call so Click and TouchFinished handlers already see the new
        // value; only the release of a press flips it.
        if (isClick && isSelected)
        {
            isToggled = !isToggled;
        }

        base.FingerEnd(touch);

        // Runs after the base, which restores the texture saved at press, so the new state's
        // texture wins.
        if (isToggled && normalOffTexture != null)
        {
            GetComponent<Renderer>().material.mainTexture = normalOffTexture;
        }
        else if (!isToggled && normalOnTexture != null)
        {
            GetComponent<Renderer>().material.mainTexture = normalOnTexture;
        }
    }

}
