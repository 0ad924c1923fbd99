/*
 * Blinks the creature's eyes: they stay hidden for the first 4 seconds of each 6-second cycle,
 * show from 4 to 6 seconds, and then the timer resets. On screens no wider than 1.5 times their
 * height, the object, background and eyes are moved and rescaled.
 */
using UnityEngine;

public class Kraken : MonoBehaviour
{
	private const float CLOSED = 4f;

	private const float OPENED = 6f;

	public GameObject eyes;

	public GameObject background;

	private float time;

	private void Start()
	{
		eyes.SetActive(false);
		// A 4:3 screen at 1.33 takes this layout, while 16:9 at 1.78 keeps the default one.
		if ((float)Screen.width / Screen.height <= 1.5f)
		{
			gameObject.transform.localPosition = new Vector3(0.02f, 0.045f, -0.001f);
			background.transform.localScale = new Vector3(0.975f, 1f, 0.75f);
			eyes.transform.localScale = new Vector3(0.145f, 1f, 0.03833f);
			eyes.transform.localPosition = new Vector3(-0.02f, 0.237f, -0.01f);
		}
	}

	private void Update()
	{
		time += Time.deltaTime;
		if (time > CLOSED)
		{
			eyes.SetActive(true);
			if (time > OPENED)
			{
				eyes.SetActive(false);
				time = 0f;
			}
		}
	}
}
