/*
 * Shows the stars won with next, restart and exit buttons. Each button plays the click, hides the
 * screen and raises its event. There is no next on the package's last level.
 */
using System;
using UnityEngine;

public class VictoryScreen : MonoBehaviour
{
	public GameObject[] starIcons;

	public TouchManager nextButton;

	public TouchManager restartButton;

	public TouchManager exitButton;

	public Action onNextLevel;

	public Action onRestart;

	public Action onExit;

	void Start()
	{
		nextButton.Click += () => Close(onNextLevel);
		restartButton.Click += () => Close(onRestart);
		exitButton.Click += () => Close(onExit);
	}

	public void Show(int stars)
	{
		gameObject.SetActive(true);
		for (int i = 0; i < starIcons.Length; i++)
		{
			starIcons[i].GetComponent<Renderer>().material.mainTexture = i < stars ? ResourcesStorage.ScoresIcon : ResourcesStorage.ScoresIconInverted;
		}
		nextButton.gameObject.SetActive(Vars.CurrentPackage.Levels.IndexOf(LevelManager.CurrentLevel) < Vars.CurrentPackage.Levels.Count - 1);
	}

	private void Close(Action action)
	{
		SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);
		gameObject.SetActive(false);
		if (action != null)
		{
			action();
		}
	}
}
