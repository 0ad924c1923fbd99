/*
 * Publishes in the static FPS the mean of per-frame rates (timeScale/deltaTime) over each
 * 0.4-second window; for example, 24 frames of 1/60 s at timeScale 1 give 60.
 */
using UnityEngine;

public class FpsCounter : MonoBehaviour
{
	public static float FPS;

	private float updateInterval = 0.4f;

	private float accum;

	private int frames;

	private float timeleft;

	private void Start()
	{
		timeleft = updateInterval;
	}

	private void Update()
	{
		timeleft -= Time.deltaTime;
		accum += Time.timeScale / Time.deltaTime;
		frames++;
		if (timeleft <= 0f)
		{
			FPS = accum / frames;
			timeleft = updateInterval;
			accum = 0f;
			frames = 0;
		}
	}
}
