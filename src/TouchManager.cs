/*
 * Turns finger begin, move and end calls into press, drag and click events for one object. A press
 * marks it selected and may swap to selectedTexture; moving farther than clickEps from the start
 * position cancels the click. Release restores the texture and fires Click only if the click was
 * never cancelled. At Start a thin BoxCollider is added when the object has no collider, sized by
 * SetColliderProperties.
 */
using System;
using UnityEngine;

// Simple touch manager, contains touch handling routines
public class TouchManager : MonoBehaviour 
{
    public Texture selectedTexture;

    public Action<TouchArgs> TouchStarted, TouchMoved, TouchFinished;
    public Action Click;

    protected bool isClick;

    private Texture defaultTexture;

    private BoxCollider currentCollider;

    protected bool isSelected;

    private Vector3 sizeCollider = new Vector3(1, 1, 0.01f), 
        centerCollider = new Vector3(0, 0, 0);

    /// <summary>
    /// Integer division of the screen width, set at Start: on a 1080-pixel-wide screen the
    /// threshold is 27 pixels.
    /// </summary>
    protected float clickEps;

    /// <summary>
    /// Depth is always 0.01. Calls before Start are applied when Start adds the collider; if the
    /// object already had a collider, the values are never applied.
    /// </summary>
    public void SetColliderProperties(Vector3 size, Vector3 center)
    {
        sizeCollider = new Vector3(size.x, size.y, 0.01f);
        centerCollider = center;

        UpdateCollider();
    }

    private void UpdateCollider()
    {
        if (currentCollider != null)
        {
            currentCollider.size = sizeCollider;
            currentCollider.center = centerCollider;
        }
    }

	// Use this for initialization
	void Start () 
    {
        clickEps = Screen.width / 40;
        if (gameObject.GetComponent<Collider>() == null)
        {
            currentCollider = gameObject.AddComponent<BoxCollider>();

            UpdateCollider();
        }
	}

    protected virtual void FingerBegin(TouchArgs touch)
    {
        // A second begin while pressed is ignored, so isClick and the saved texture are not reset
        // mid-press.
        if (isSelected)
        {
            return;
        }

        isSelected = true;
        isClick = true;

        if (selectedTexture != null)
        {
            // Texture captured at press, restored when the drag cancels the click or on release.
            defaultTexture = GetComponent<Renderer>().material.mainTexture;
            GetComponent<Renderer>().material.mainTexture = selectedTexture;
        }

        if (TouchStarted != null)
        {
            TouchStarted(touch);
        }
    }

    protected virtual void FingerMove(TouchArgs touch)
    {
        if (!isSelected)
        {
            return;
        }
        // Once false, isClick stays false until the next press, even if the finger moves back near
        // the start.
        if ((touch.startPosition - touch.position).magnitude > clickEps)
        {
            isClick = false;
            if (defaultTexture != null)
            {
                GetComponent<Renderer>().material.mainTexture = defaultTexture;
            }
        }

        if (TouchMoved != null)
        {
            TouchMoved(touch);
        }

    }

    void FingerEnter()
    {
        
    }

    protected virtual void FingerEnd(TouchArgs touch)
    {
        if (!isSelected)
        {
            return;
        }

        isSelected = false;

        // Order on release: texture restored, then Click, then TouchFinished.
        if (defaultTexture != null)
        {
            GetComponent<Renderer>().material.mainTexture = defaultTexture;
        }

        if (Click != null && isClick)
        {
            Click();
        }

        if (TouchFinished != null)
        {
            TouchFinished(touch);
        }
    }
}
