/*
 * Level-select button: Lock and Unlock switch between the clickable button with its score bar and
 * the lock icon. SetNumber shows a 1-based label and fills the score bar from the current
 * package's level at that 0-based index.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
	public TouchManager buttonManager;
	public GameObject lockedIcon;
	public UILabel numberLabel;
	public ScoresBar scoresBar;

	public void Lock()
	{
		buttonManager.gameObject.SetActive(false);
		lockedIcon.SetActive(true);
		scoresBar.gameObject.SetActive(false);
	}

	public void Unlock()
	{
		buttonManager.gameObject.SetActive(true);
		lockedIcon.SetActive(false);
		scoresBar.gameObject.SetActive(true);
	}

	public void AddClickAction(System.Action clickAction)
	{
		buttonManager.Click += clickAction;
	}

	public void SetNumber(int number)
	{
		numberLabel.text = (number + 1).ToString();
		scoresBar.SetScores(Vars.CurrentPackage.Levels[number]);
	}
}
