/*
 * Cycles an obstacle's picture through the idleAnimation frames every half second. Each obstacle
 * starts at a random frame with a random timer phase, so several obstacles do not change frames in
 * step.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    private const float FRAMES_TIMEOUT = 0.5f;

    public Texture[] idleAnimation;

    public GameObject PictureObject;

    private float time = 0f;

    private int frameIndex;


    void Start()
    {
        time = Random.Range(0f, FRAMES_TIMEOUT);        
        // The integer Random.Range excludes its upper bound, so this is a valid index whenever the
        // array is not empty.
        frameIndex = Random.Range(0, idleAnimation.Length);
    }

    void Update()
    {
        if (idleAnimation == null || idleAnimation.Length < 1)
        {
            return;
        }

        time += Time.deltaTime;
        if (time >= FRAMES_TIMEOUT)
        {
            // Subtracting the timeout keeps any leftover time. A long frame still advances the
            // animation by only one frame.
            time -= FRAMES_TIMEOUT;
            RenderHelper.ChangeTexture(PictureObject, idleAnimation[frameIndex]);
            ++frameIndex;
            if (frameIndex >= idleAnimation.Length)
            {
                frameIndex = 0;
            }
        }
    }
}
