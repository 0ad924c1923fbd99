/*
 * Drives the top-level screens: it sets up shared settings and resources, restores the saved sound
 * toggle, shows a bottom banner when ads are on, registers purchase identifiers and starts
 * Facebook. SetState switches among main menu, level select and level, choosing the music and
 * whether the banner shows. OpenShop and CloseShop lay the shop over whichever view is current. On
 * Android the Back key steps back through shop, level select and level, or asks to exit from the
 * main menu. FBFeed initializes and logs in as needed, then posts a story whose first success
 * grants 10 hints.
 */
using System;
using Facebook;
using UnityEngine;

public class InterfaceManager : MonoBehaviour
{
	public enum GameState
	{
		MainMenu,
		SelectLevelMenu,
		Game
	}

	public const float BUTTONS_SCALE = 0.1f;

	private const string EXIT_GAME_CONFIRMATION = "Do you want\nto exit the game?";

	private static InterfaceManager instance;

	public Camera Camera;

	public CameraManager MainCamera;

	public GameObject BasicPlaneUnlit;

	public GameObject BasicPlaneSD;

	public GameObject BasicPlaneTD;

	public GameObject MainMenu;

	public GameObject SelectLevelMenu;

	public LevelManager LevelManager;

	private GameObject currentView;

	public GameObject ShopScreen;

	public PopupManager popupManager;

	public GoogleMobileAds.Api.BannerView bannerView;

	public ToggleTouchManager SoundButton;

	private bool fbLogin;

	private bool fbFeed;

	public static InterfaceManager Instance
	{
		get
		{
			return instance;
		}
	}

	private void Start()
	{
		Vars.UseTouches = true;
		Vars.MainCamera = Camera;
		ResourcesStorage.LoadResources();
		Vars.LoadPackages();
		MainCamera.Resize();
		instance = this;
		SoundButton.transform.localScale = Vector3.one * BUTTONS_SCALE;
		// The y value is -(ScreenHeight - 0.1)/2, so ScreenHeight 1.6 gives -0.75.
		SoundButton.transform.localPosition = new Vector3(-0.45f, -(Vars.ScreenHeight - 0.1f) / 2f, -0.1f);
		// A toggled button means muted: a stored SoundOn of 0 mutes, and a missing key leaves
		// sound on.
		SoundButton.IsToggled = PlayerPrefs.HasKey("SoundOn") && PlayerPrefs.GetInt("SoundOn") == 0;
		if (SoundButton.IsToggled)
		{
			SoundEffectsController.Instance.DisableEffects();
			SoundEffectsController.Instance.DisableMusic();
		}
		else
		{
			SoundEffectsController.Instance.EnableEffects();
			SoundEffectsController.Instance.EnableMusic();
		}
		SoundButton.Click += delegate
		{
			if (SoundButton.IsToggled)
			{
				SoundEffectsController.Instance.DisableEffects();
				SoundEffectsController.Instance.DisableMusic();
				PlayerPrefs.SetInt("SoundOn", 0);
			}
			else
			{
				SoundEffectsController.Instance.EnableEffects();
				SoundEffectsController.Instance.EnableMusic();
				PlayerPrefs.SetInt("SoundOn", 1);
			}
		};
		SetState(GameState.MainMenu);
		if (Vars.Ads)
		{
			RequestBanner();
		}
		EasyStoreKit.AssignIdentifiers("5_hints", "15_hints", "30_hints", "99_hints", "disable_ads", "unlock_all_chests");
		FB.Init(OnFBInitComplete);
	}

	private void RequestBanner()
	{
		string adUnitId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
		// Screens wider than 1200 pixels get IABBanner; all others get the standard Banner.
		bannerView = new GoogleMobileAds.Api.BannerView(adUnitId, (Screen.width > 1200) ? GoogleMobileAds.Api.AdSize.IABBanner : GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Bottom);
		GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
		bannerView.LoadAd(request);
	}

	private void Update()
	{
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
		{
			if (ShopScreen.activeInHierarchy)
			{
				CloseShop();
			}
			else if (currentView == MainMenu)
			{
				instance.popupManager.ShowConfirmationDialog(EXIT_GAME_CONFIRMATION, ExitGame, null);
			}
			else if (currentView == SelectLevelMenu)
			{
				SetState(GameState.MainMenu);
			}
			else if (currentView == LevelManager.gameObject && !instance.popupManager.gameObject.activeInHierarchy && !LevelManager.victoryScreen.gameObject.activeInHierarchy)
			{
				LevelManager.ShowExitPopup();
			}
		}
	}

	private void ExitGame()
	{
		FlurryManager.Instance.TrackEvent(FlurryManager.EventType.ExitGame);
		Application.Quit();
	}

	public void SetState(GameState gameState)
	{
		// The previous view is hidden before the new one is activated.
		if (currentView != null)
		{
			currentView.SetActive(false);
		}
		switch (gameState)
		{
		case GameState.MainMenu:
			// Menu music starts here only when no view existed yet, which is the first call from
			// Start.
			if (currentView == null)
			{
				SoundEffectsController.Instance.PlayMusic(MusicTypes.MENU);
			}
			currentView = MainMenu;
			global::LevelManager.CurrentLevel = null;
			MainMenu.SetActive(true);
			if (bannerView != null)
			{
				bannerView.Show();
			}
			break;
		case GameState.SelectLevelMenu:
			// Returning from a level restarts the menu music, while arriving from the main menu
			// plays the chest effect instead.
			if (currentView == LevelManager.gameObject)
			{
				SoundEffectsController.Instance.PlayMusic(MusicTypes.MENU);
			}
			if (currentView == MainMenu)
			{
				SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.OPEN_CHEST);
			}
			currentView = SelectLevelMenu;
			SelectLevelMenu.SetActive(true);
			if (bannerView != null)
			{
				bannerView.Show();
			}
			break;
		case GameState.Game:
			SoundEffectsController.Instance.PlayMusic(MusicTypes.PLAY_IN_GAME);
			SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.SHIP_BELL);
			currentView = LevelManager.gameObject;
			LevelManager.gameObject.SetActive(true);
			LevelManager.Init();
			if (bannerView != null)
			{
				bannerView.Hide();
			}
			break;
		}
	}

	public void OpenShop()
	{
		// currentView is kept as it is so that CloseShop can reactivate it, and the banner comes
		// back only when that view is not the level.
		currentView.SetActive(false);
		ShopScreen.SetActive(true);
		if (bannerView != null)
		{
			bannerView.Hide();
		}
	}

	public void CloseShop()
	{
		currentView.SetActive(true);
		ShopScreen.SetActive(false);
		if (bannerView != null && currentView != LevelManager.gameObject)
		{
			bannerView.Show();
		}
	}

	private void OnFBInitComplete()
	{
		// Init is retried until it succeeds. After that, login runs only if FBFeed asked for it,
		// and a pending feed is posted once the user is logged in.
		if (!FB.IsInitialized)
		{
			FB.Init(OnFBInitComplete);
		}
		else if (!FB.IsLoggedIn)
		{
			if (fbLogin)
			{
				FB.Login(string.Empty, OnFBLogin);
				fbLogin = false;
			}
		}
		else if (fbFeed)
		{
			FBFeed();
			fbFeed = false;
		}
	}

	private void OnFBLogin(FBResult result)
	{
		if (string.IsNullOrEmpty(result.Error) && FB.IsLoggedIn && fbFeed)
		{
			FBFeed();
			fbFeed = false;
		}
	}

	public void FBFeed()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(OnFBInitComplete);
			// The fbLogin and fbFeed flags carry the request through the init and login callbacks,
			// which clear each flag after acting on it.
			fbLogin = true;
		}
		else if (!FB.IsLoggedIn)
		{
			FB.Login(string.Empty, OnFBLogin);
			fbLogin = true;
			fbFeed = true;
		}
		else
		{
			SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);
			FB.Feed(string.Empty, "https://game-page.example/", string.Empty, string.Empty, string.Empty, "https://files.example/game_icon.png", string.Empty, string.Empty, string.Empty, string.Empty, null, Instance.OnFBFeed);
		}
	}

	public void OnFBFeed(FBResult result)
	{
		if (string.IsNullOrEmpty(result.Error))
		{
			// The reward is granted once: FBPosted guards it, and it needs the response text to
			// report the post. Any response without an error closes the popup.
			if (!Vars.FBPosted && result.Text.Contains("posted\":true"))
			{
				Vars.FBPosted = true;
				Vars.Hints += 10;
			}
			instance.popupManager.gameObject.SetActive(false);
		}
	}
}
