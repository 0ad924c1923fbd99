/*
 * Sets up the level-selection screen. Start scales the menu button, puts it near the bottom edge
 * and makes it return to the main menu with a click sound. Each enable shows the current package's
 * background on the Picture child.
 */
using UnityEngine;

public class SelectLevelMenu : MonoBehaviour
{
    public TouchManager MenuButton;
	
	private void Start()
	{
        MenuButton.transform.localScale = Vector3.one * InterfaceManager.BUTTONS_SCALE;
		MenuButton.transform.localPosition = new Vector3(0.43f, -(Vars.ScreenHeight - 0.1f) / 2, -0.1f);

		MenuButton.Click += delegate 
		{
            InterfaceManager.Instance.SetState(InterfaceManager.GameState.MainMenu);
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);
		};
	}

	private void OnEnable()
	{
        GameObject picture = transform.FindChild("Picture").gameObject;
        picture.GetComponent<Renderer>().material.mainTexture = Vars.CurrentPackage.Background;
        // The check means FlexibleBackground is added only once, even though OnEnable runs every
        // time the menu is shown.
        if (picture.GetComponent<FlexibleBackground>() == null)
        {
            picture.AddComponent<FlexibleBackground>();
        }
	}
}
