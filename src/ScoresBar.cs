/*
 * Shows a level's score as a row of icons: the first Scores icons use ScoresIcon and the rest use
 * ScoresIconInverted. All icons hide while the level's PassedTime is zero.
 */
using UnityEngine;

public class ScoresBar : MonoBehaviour {
	
	public GameObject[] scoresIcons;
	
	public void SetScores(Level level)
	{
		if(level.PassedTime == 0)
		{
			foreach(GameObject icon in scoresIcons)
			{
				icon.SetActive(false);
			}
			
			return;
		}
		
		for(int i=0; i<level.Scores; i++)
		{
			scoresIcons[i].SetActive(true);
			scoresIcons[i].GetComponent<Renderer>().material.mainTexture = ResourcesStorage.ScoresIcon;
		}
		
		for(int i=level.Scores; i<scoresIcons.Length; i++)
		{
			scoresIcons[i].SetActive(true);
			scoresIcons[i].GetComponent<Renderer>().material.mainTexture = ResourcesStorage.ScoresIconInverted;
		}
	}
}
