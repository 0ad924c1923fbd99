/*
 * Drives one popup reused in two modes: a yes/no confirmation and a share prompt. Each Show call
 * activates the object and assigns the button Click handlers, replacing handlers set by an earlier
 * call.
 */
using UnityEngine;
using System;

public class PopupManager : MonoBehaviour {

    public GameObject background;
    public UILabel textLabel;
    public TouchManager YesBtn;
    public TouchManager NoBtn;
    public TouchManager FBBtn;
   

	// Use this for initialization
	void Start () {

		// Stretches the background to the splash size and then hides the popup until a Show method
		// activates it.
		background.transform.localScale = new Vector3(MainMenu.SplashWidth, 0.1f, MainMenu.SplashHeight);
        
        gameObject.SetActive(false);
	}

    /// <summary>
    /// Yes and No both close the popup before invoking their callback, and either callback may be
    /// null.
    /// </summary>
    public void ShowConfirmationDialog(string text, Action OnConfirm, Action OnCancel)
    {
        YesBtn.gameObject.SetActive(true);
        FBBtn.gameObject.SetActive(false);
        gameObject.SetActive(true);

        textLabel.gameObject.SetActive(true);
        textLabel.text = text;

        float currentTimeScale = Time.timeScale;

        YesBtn.Click = () =>
        {
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);

            gameObject.SetActive(false);

            if (OnConfirm != null)
            {
                OnConfirm();
            }
        };

        NoBtn.Click = () =>
        {
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);

            gameObject.SetActive(false);

            if (OnCancel != null)
            {
                OnCancel();
            }
        };
    }

	/// <summary>
	/// The share button does not close the popup. Only No does, and it restores the label scale.
	/// </summary>
	public void ShowConnectFBDialog()
    {
        YesBtn.gameObject.SetActive(false);
        FBBtn.gameObject.SetActive(true);
        gameObject.SetActive(true);

        textLabel.gameObject.SetActive(true);
		textLabel.text = "Share with your friends\nand get 10 free hints!";
		// The text is shrunk to fit here. The reset in OnDisable also covers closing by other
		// means, so later dialogs show full-size text.
		textLabel.transform.localScale  = new Vector3(0.9f, 0.9f, 0.9f);
        FBBtn.Click = () =>
        {
            InterfaceManager.Instance.FBFeed();
        };

        NoBtn.Click = () =>
        {
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);

            gameObject.SetActive(false);
			textLabel.transform.localScale  = Vector3.one;
        };
    }

    void OnDisable()
    {
		textLabel.transform.localScale = Vector3.one;
    }
}
