/*
 * Fills a package title widget. A locked package shows the stars needed to open it; an open one
 * shows its earned stars out of three per level. Only one of the two sub-objects is active at a
 * time.
 */
using System;
using UnityEngine;


public class PackTitle : MonoBehaviour
{
    public UILabel title;
    public GameObject lockedObject;
    public GameObject openedObject;
    public UILabel lockedText;
    public UILabel openedText;

    public void Init(Package pack)
    {
        title.text = pack.Title;
        if (pack.Locked)
        {
            lockedObject.SetActive(true);
            openedObject.SetActive(false);
            lockedText.text = pack.StarsToOpen.ToString();
        }
        else
        {
            openedObject.SetActive(true);
            lockedObject.SetActive(false);            
            // Three stars are possible per level, so 10 levels show, for example, "12/30".
            openedText.text = String.Format("{0}/{1}", pack.Scores, pack.Levels.Count * 3);
        }  
    }

}
