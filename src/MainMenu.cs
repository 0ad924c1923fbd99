/*
 * Places the main menu's shop button, total-score label and Facebook button near the top of the
 * screen, using 0.5 as the right edge and Vars.ScreenHeight for height, and wires their clicks to
 * InterfaceManager. The score text is set on Start and refreshed in OnEnable. The Facebook connect
 * dialog is offered at most once, when the flags call for it. The static splash size is computed
 * lazily and only once from a 1600 by 900 reference ratio.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public const float TW = 1600;
    public const float TH = 900;

    //UI кнопка перехода в магазин
    public TouchManager ShopButton;
    public TouchManager FBButton;
    public GameObject Background;

    public GameObject totalScores;
    public UILabel totalScoresText;

    private static bool isSizeCounted;
    private static float splashWidth;
    private static float splashHeight;


    void Start()
    {
        #region UI кнопка перехода в магазин 
        // The button is inset half its width plus 0.02 from the right edge, and its top sits 0.05
        // below the top edge.
        ShopButton.transform.localPosition = new Vector3(0.5f - ShopButton.transform.localScale.x * 0.5f - 0.02f,
            (Vars.ScreenHeight - ShopButton.transform.localScale.y) / 2 - 0.05f,
            -0.1f);
        ShopButton.Click += () =>
        {
            InterfaceManager.Instance.OpenShop();
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);
        };
        #endregion 

        // The label's height is derived from the shop button's scale so that the two line up.
        totalScores.transform.localPosition = new Vector3(-0.45f, (Vars.ScreenHeight - ShopButton.transform.localScale.y) / 2, -0.1f);
        totalScoresText.text = "Total: " + Vars.Scores;

        FBButton.gameObject.SetActive(true);
        FBButton.transform.localPosition = new Vector3(-0.5f + FBButton.transform.localScale.x * 0.5f + 0.02f,
            (Vars.ScreenHeight - FBButton.transform.localScale.y) / 2 - 0.06f,
            -0.1f);
        FBButton.Click += () =>
        {
            InterfaceManager.Instance.FBFeed();
        };

        //при первом запуске - просто предложение о постинге
        if (Vars.AskForFB && !Vars.FBPosted)
        {
            // The flag is cleared before the dialog is shown, so it is offered only once.
            Vars.AskForFB = false;
            InterfaceManager.Instance.popupManager.ShowConnectFBDialog();
        }
    }

    public static float SplashWidth
    {
        get
        {
            if (!isSizeCounted)
                CountSize();
            return splashWidth;
        }
    }

    public static float SplashHeight
    {
        get
        {
            if (!isSizeCounted)
                CountSize();
            return splashHeight;
        }
    }

    /// <summary>
    /// Keeps the 1600:900 ratio at the screen height. If that would be narrower than 1, the width
    /// is fixed at 1 and the height at 900 / 1600 = 0.5625. A ScreenHeight of 0.75 gives 1.333 by
    /// 0.75, while 0.5 gives 0.889, which becomes 1 by 0.5625. The result is static, so a later
    /// change to ScreenHeight is not picked up.
    /// </summary>
    private static void CountSize()
    {
        splashWidth = Vars.ScreenHeight * TW / TH;
        if (splashWidth < 1)
        {
            splashWidth = 1;
            splashHeight = 0.5625f;
        }
        else
            splashHeight = Vars.ScreenHeight;

        isSizeCounted = true;
    }

    private void OnEnable()
    {
        totalScoresText.text = "Total: " + Vars.Scores;
    }
}
