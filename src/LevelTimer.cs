/*
 * Drains three skull bars one after another as level time passes the Stars3, Stars2 and Stars1
 * thresholds, starting with skull3. Init must receive the level before UpdateTime runs, and
 * LevelManager.Update calls UpdateTime every frame. Init also refills all three bars.
 */
using UnityEngine;

public class LevelTimer : MonoBehaviour
{
    private const float MAX_SHIP_X = 0.165f;

    private const float MIN_SHIP_X = -0.17f;

    public GameObject skull1;

    public GameObject skull2;

    public GameObject skull3; 

    private Level currentLevel;

    private const float START_BAR_SCALE = 0.95F;

    private const float STARS1_BAR_SCALE = 0.075F;

    public void Init(Level currentLevel)
    {
        this.currentLevel = currentLevel;
        skull1.transform.localScale = Vector3.one;
        skull1.transform.localPosition = new Vector3(0, 0, -0.01f);
        skull1.GetComponent<Renderer>().material.SetTextureScale("_MainTex", Vector2.one);
        skull2.transform.localScale = Vector3.one;
        skull2.transform.localPosition = new Vector3(0, 0, -0.01f);
        skull2.GetComponent<Renderer>().material.SetTextureScale("_MainTex", Vector2.one);
        skull3.transform.localScale = Vector3.one;
        skull3.transform.localPosition = new Vector3(0, 0, -0.01f);
        skull3.GetComponent<Renderer>().material.SetTextureScale("_MainTex", Vector2.one);
    }

    public void UpdateTime(float levelTime)
    {
        float scale;
        // Each bar's scale falls from 1 to 0 across its own interval, so the thresholds must grow
        // from Stars3 to Stars1. For example, with Stars3 at 30 and a time of 15, the scale is
        // 0.5, the bar is offset by -0.25 and its texture is scaled to match.
        if (levelTime <= currentLevel.Stars3)
        {
            scale = 1 - levelTime / currentLevel.Stars3;
            skull3.transform.localScale = new Vector3(1, 1, scale);
            skull3.transform.localPosition = new Vector3(0, (scale - 1) / 2f, -0.01f);
            skull3.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(1, scale));
        }
        else if (levelTime <= currentLevel.Stars2)
        {
            skull3.transform.localScale = new Vector3(1, 1, 0);
            scale = 1 - (levelTime - currentLevel.Stars3) / (currentLevel.Stars2 - currentLevel.Stars3);
            skull2.transform.localScale = new Vector3(1, 1, scale);
            skull2.transform.localPosition = new Vector3(0, (scale - 1) / 2f, -0.01f);
            skull2.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(1, scale));
        }
        else if (levelTime <= currentLevel.Stars1)
        {
            // Earlier bars are forced to zero in case a frame skipped past their interval.
            skull2.transform.localScale = new Vector3(1, 1, 0);
            skull3.transform.localScale = new Vector3(1, 1, 0);
            scale = 1 - (levelTime - currentLevel.Stars2) / (currentLevel.Stars1 - currentLevel.Stars2);
            skull1.transform.localScale = new Vector3(1, 1, scale);
            skull1.transform.localPosition = new Vector3(0, (scale - 1) / 2f, -0.01f);
            skull1.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(1, scale));
        }
        else
        {
            // Past Stars1 all three bars stay empty.
            skull1.transform.localScale = new Vector3(1, 1, 0);
            skull2.transform.localScale = new Vector3(1, 1, 0);
            skull3.transform.localScale = new Vector3(1, 1, 0);
        }
    }
}
