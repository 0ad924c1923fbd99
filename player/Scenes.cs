// Builds the two scenes and the prefabs out of the game's own classes, as the Unity player would load
// them, with every field the scripts read set. Objects are plain: a Renderer with a blank texture, a
// BoxCollider where a touch must land.
using UnityEngine;

/// <summary>
/// Every object is made through Make and then given the game's own components, and their public
/// fields are set here directly, so a field left unset stays at its default.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The keys under which the two builders are registered; Driver.Start opens SPLASH right after
    /// Register.
    /// </summary>
    public const string SPLASH = "Splash";
    public const string MAIN = "Camouflage_Unity";

    /// <summary>
    /// One uniform scale for buttons and small icons, computed once from
    /// InterfaceManager.BUTTONS_SCALE when the class is first used.
    /// </summary>
    private static readonly Vector3 BUTTON = Vector3.one * InterfaceManager.BUTTONS_SCALE;

    /// <summary>Registers both scenes and the prefabs that Resources.Load finds.</summary>
    public static void Register()
    {
        // Only the builder delegates are stored here, so scene objects are made each time Engine
        // loads that scene, while RegisterPrefabs below makes the prefab trees once, before any
        // scene is loaded.
        Engine.RegisterScene(SPLASH, BuildSplash);
        Engine.RegisterScene(MAIN, BuildMain);
        RegisterPrefabs();
    }

    /// <summary>
    /// The "as" cast gives null when nothing is found under "Textures/" + path or it is not a
    /// Texture, so any texture field set through Tex may be null.
    /// </summary>
    private static Texture Tex(string path) { return Resources.Load("Textures/" + path) as Texture; }

    private static GameObject Make(string name, GameObject parent, Vector3 position, Vector3 scale, bool active = true)
    {
        GameObject go = new GameObject(name);
        // The parent is set before the local values, so position and scale are relative to the
        // parent; a null parent leaves the object at the root.
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = position;
        go.transform.localScale = scale;
        // The active flag is set last; an object made inactive keeps its own flag on its children
        // too, which stay inactive in the hierarchy until it is switched on.
        go.SetActive(active);
        return go;
    }

    private static GameObject Make(string name, GameObject parent, Vector3 position) { return Make(name, parent, position, Vector3.one); }

    /// <summary>
    /// The texture argument is a path under "Textures/", for example "Kraken/Eyes" reads
    /// Textures/Kraken/Eyes.
    /// </summary>
    private static GameObject Plane(string name, GameObject parent, Vector3 position, Vector3 scale, string texture, bool active = true)
    {
        GameObject go = Make(name, parent, position, scale, active);
        go.AddComponent<Renderer>().material.mainTexture = Tex(texture);
        return go;
    }

    /// <summary>
    /// The object's name doubles as its texture name, and the pressed texture adds "Pressed":
    /// "YesBtn" reads Textures/YesBtn and Textures/YesBtnPressed; T lets subclasses such as
    /// ShopItem and ToggleTouchManager be made the same way.
    /// </summary>
    private static T Button<T>(string name, GameObject parent, Vector3 position, Vector3 scale, bool active = true) where T : TouchManager
    {
        T button = Plane(name, parent, position, scale, name, active).AddComponent<T>();
        button.selectedTexture = Tex(name + "Pressed");
        return button;
    }

    private static TouchManager Button(string name, GameObject parent, Vector3 position, Vector3 scale, bool active = true)
    {
        return Button<TouchManager>(name, parent, position, scale, active);
    }

    /// <summary>
    /// A label is a bare object with a UILabel and unit scale, with no Renderer.
    /// </summary>
    private static UILabel Label(string name, GameObject parent, Vector3 position, bool active = true)
    {
        return Make(name, parent, position, Vector3.one, active).AddComponent<UILabel>();
    }

    /// <summary>
    /// Width 1 and a height that keeps the screen's ratio; at 1280x800 this is (1, 0.625, 1). The
    /// float cast stops integer division, and the value is read fresh on each use, so it follows
    /// the size set in Driver.Start.
    /// </summary>
    private static Vector3 FullScreen { get { return new Vector3(1, (float)Screen.height / Screen.width, 1); } }

    private static void BuildSplash()
    {
        // The camera stands at z -10, so objects with a lower z are nearer to it than those at 0.
        Make("Main Camera", null, new Vector3(0, 0, -10)).AddComponent<Camera>();
        Plane("Splash", null, Vector3.zero, Vector3.one, "Splash").AddComponent<SplashScreenManager>();
    }

    private static void BuildMain()
    {
        // One Camera component is shared: the UIViewport and the InterfaceManager below are both
        // given this same object, which also carries the CameraManager.
        GameObject cameraObject = Make("Main Camera", null, new Vector3(0, 0, -10));
        Camera camera = cameraObject.AddComponent<Camera>();
        CameraManager cameraManager = cameraObject.AddComponent<CameraManager>();
        // Each of these managers sits on its own root object at the origin, with no fields set.
        Make("FingerManager", null, Vector3.zero).AddComponent<FingerManager>();
        Make("Analytics", null, Vector3.zero).AddComponent<Analytics>();
        Make("FlurryManager", null, Vector3.zero).AddComponent<FlurryManager>();
        Make("CrashManager", null, Vector3.zero).AddComponent<CrashManager>();
        Make("FpsCounter", null, Vector3.zero).AddComponent<FpsCounter>();
        Make("ScreenshotsMaker", null, Vector3.zero).AddComponent<ScreenshotsMaker>();

        GameObject uiCamera = Make("UICamera", null, new Vector3(0, 0, -10));
        uiCamera.AddComponent<Camera>();
        UIViewport viewport = uiCamera.AddComponent<UIViewport>();
        viewport.sourceCamera = camera;
        // The corners span 0.8 by 0.5 around the origin, a ratio of 0.625, the same as the default
        // 1280x800 screen.
        viewport.topLeft = Make("ViewportTopLeft", null, new Vector3(-0.4f, 0.25f, 0)).transform;
        viewport.bottomRight = Make("ViewportBottomRight", null, new Vector3(0.4f, -0.25f, 0)).transform;

        // At z -1 the popup lies in front of the menus at 0; its background sits 0.05 behind its
        // text and buttons.
        GameObject popupObject = Make("Popup", null, new Vector3(0, 0, -1));
        PopupManager popup = popupObject.AddComponent<PopupManager>();
        popup.background = Plane("PopupBackground", popupObject, new Vector3(0, 0, 0.05f), Vector3.one, "PopupBG");
        // A Unity plane turned to face the camera (Start scales its width on X and its height on Z); its
        // collider takes the touches meant for what lies under the popup.
        popup.background.transform.Rotate(new Vector3(1, 0, 0), -90);
        // Before rotation the plane's X and Z are its width and height, so the collider is full
        // size there and only 0.01 thick on Y, which the -90 degree turn makes the depth.
        popup.background.AddComponent<BoxCollider>().size = new Vector3(1, 0.01f, 1);
        popup.textLabel = Label("PopupText", popupObject, new Vector3(0, 0.06f, 0));
        // Yes and the Facebook share button share one position; the share button's textures come
        // from its object name, FBShareBtn.
        popup.YesBtn = Button("YesBtn", popupObject, new Vector3(-0.1f, -0.08f, 0), BUTTON);
        popup.NoBtn = Button("NoBtn", popupObject, new Vector3(0.1f, -0.08f, 0), BUTTON);
        popup.FBBtn = Button("FBShareBtn", popupObject, new Vector3(-0.1f, -0.08f, 0), BUTTON);

        InterfaceManager interfaceManager = Make("InterfaceManager", null, Vector3.zero).AddComponent<InterfaceManager>();
        interfaceManager.Camera = camera;
        interfaceManager.MainCamera = cameraManager;
        // Template builds each of the three roots only once; a later load of this scene gets the
        // one already registered.
        interfaceManager.BasicPlaneUnlit = Template("BasicPlaneUnlit");
        interfaceManager.BasicPlaneSD = Template("BasicPlaneSD");
        interfaceManager.BasicPlaneTD = Template("BasicPlaneTD");
        interfaceManager.popupManager = popup;

        // Button<T> set selectedTexture from SoundButtonPressed; it is cleared, and the four on
        // and off textures are given instead.
        ToggleTouchManager sound = Button<ToggleTouchManager>("SoundButton", null, Vector3.zero, BUTTON);
        sound.selectedTexture = null;
        sound.normalOnTexture = Tex("SoundOn");
        sound.selectedOnTexture = Tex("SoundOnPressed");
        sound.normalOffTexture = Tex("SoundOff");
        sound.selectedOffTexture = Tex("SoundOffPressed");
        interfaceManager.SoundButton = sound;

        // Each screen below is built with an inactive root, so all four start hidden.
        interfaceManager.MainMenu = BuildMainMenu();
        interfaceManager.SelectLevelMenu = BuildSelectLevelMenu();
        interfaceManager.LevelManager = BuildLevelManager();
        interfaceManager.ShopScreen = BuildShop();
    }

    private static GameObject BuildMainMenu()
    {
        GameObject menuObject = Make("MainMenu", null, Vector3.zero, Vector3.one, false);
        MainMenu menu = menuObject.AddComponent<MainMenu>();
        menu.ShopButton = Button("ShopButton", menuObject, Vector3.zero, BUTTON);
        menu.FBButton = Button("FBButton", menuObject, Vector3.zero, BUTTON);
        // At local z 0.5 the background lies behind the menu's buttons and labels at 0.
        menu.Background = Plane("MenuBackground", menuObject, new Vector3(0, 0, 0.5f), Vector3.one, "MenuBackground");
        menu.totalScoresText = Label("TotalScores", menuObject, Vector3.zero);
        // totalScores is the label's own object, not a separate one.
        menu.totalScores = menu.totalScoresText.gameObject;

        GameObject listObject = Make("PackagesList", menuObject, new Vector3(0, 0.02f, -0.05f));
        PackagesList list = listObject.AddComponent<PackagesList>();
        list.nextPackageBtn = Button("NextPackageBtn", listObject, Vector3.zero, BUTTON);
        list.previousPackageBtn = Button("PreviousPackageBtn", listObject, Vector3.zero, BUTTON);
        // The swipe button is full-screen; with unit scales its world z is -0.05 + 0.1 = 0.05,
        // behind the arrow buttons and in front of the background at 0.5.
        list.swipeButton = Button("PackagesSwipe", listObject, new Vector3(0, 0, 0.1f), FullScreen);
        return menuObject;
    }

    private static GameObject BuildSelectLevelMenu()
    {
        GameObject menuObject = Make("SelectLevelMenu", null, Vector3.zero, Vector3.one, false);
        SelectLevelMenu menu = menuObject.AddComponent<SelectLevelMenu>();
        menu.MenuButton = Button("SelectLevelMenuBtn", menuObject, Vector3.zero, BUTTON);
        // This picture plane is kept in no field; it is only seen behind the list.
        Plane("Picture", menuObject, new Vector3(0, 0, 0.5f), Vector3.one, "LevelsBackground");

        GameObject listObject = Make("LevelsList", menuObject, new Vector3(0, 0, -0.05f));
        LevelsList list = listObject.AddComponent<LevelsList>();
        // The page buttons fill fields named for packages, since LevelsList has the same fields as
        // PackagesList.
        list.nextPackageBtn = Button("NextPageBtn", listObject, Vector3.zero, BUTTON);
        list.previousPackageBtn = Button("PreviousPageBtn", listObject, Vector3.zero, BUTTON);
        list.swipeButton = Button("LevelsSwipe", listObject, new Vector3(0, 0, 0.1f), FullScreen);
        return menuObject;
    }

    private static LevelManager BuildLevelManager()
    {
        GameObject levelObject = Make("LevelManager", null, Vector3.zero, Vector3.one, false);
        LevelManager level = levelObject.AddComponent<LevelManager>();
        level.HintButton = Button("HintButton", levelObject, Vector3.zero, BUTTON);
        level.MenuButton = Button("LevelMenuButton", levelObject, Vector3.zero, BUTTON);
        level.RestartButton = Button("RestartButton", levelObject, Vector3.zero, BUTTON);
        level.TutorialButton = Button("TutorialButton", levelObject, Vector3.zero, BUTTON);
        // The hints label alone has its own place, low at the left and 0.2 toward the camera.
        level.hasHints = Label("HintsCount", levelObject, new Vector3(-0.35f, -0.2f, -0.2f));
        level.levelNumber = Label("LevelNumber", levelObject, Vector3.zero);
        level.levelNumberObject = level.levelNumber.gameObject;
        level.water = Plane("Water", levelObject, new Vector3(0, 0, 0.5f), Vector3.one, "Water");
        level.water.AddComponent<FlexibleBackground>();

        // The Kraken group sits at 0.4, just in front of the water at 0.5, and its eyes 0.01 in
        // front of its own background.
        level.kraken = Make("Kraken", levelObject, new Vector3(0, 0, 0.4f));
        Kraken kraken = level.kraken.AddComponent<Kraken>();
        kraken.background = Plane("KrakenBackground", level.kraken, Vector3.zero, Vector3.one, "Kraken/Background");
        kraken.eyes = Plane("KrakenEyes", level.kraken, new Vector3(0, 0.2f, -0.01f), Vector3.one, "Kraken/Eyes");

        // The tutorial starts inactive at z -0.8, and only its GameObject is kept.
        level.tutorial = Button("Tutorial", levelObject, new Vector3(0, 0, -0.8f), FullScreen, false).gameObject;

        GameObject timerObject = Make("LevelTimer", levelObject, new Vector3(0, 0.28f, -0.05f));
        level.levelTimer = timerObject.AddComponent<LevelTimer>();
        GameObject[] skulls = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Bars are spaced 0.06 apart: x is -0.06, 0 and 0.06 for i = 0, 1, 2; each skull is a
            // child of its bar.
            GameObject bar = Make("SkullBar" + (i + 1), timerObject, new Vector3(-0.06f + 0.06f * i, 0, 0));
            skulls[i] = Plane("Skull" + (i + 1), bar, Vector3.zero, Vector3.one, "Skull");
        }
        level.levelTimer.skull1 = skulls[0];
        level.levelTimer.skull2 = skulls[1];
        level.levelTimer.skull3 = skulls[2];

        // At -0.9 the victory screen lies in front of the tutorial at -0.8; its full-screen
        // background button is kept in no field.
        GameObject victoryObject = Make("VictoryScreen", levelObject, new Vector3(0, 0, -0.9f));
        level.victoryScreen = victoryObject.AddComponent<VictoryScreen>();
        Button("VictoryBackground", victoryObject, new Vector3(0, 0, 0.01f), FullScreen);
        level.victoryScreen.starIcons = new GameObject[3];
        for (int i = 0; i < 3; i++)
            level.victoryScreen.starIcons[i] = Plane("VictoryStar" + (i + 1), victoryObject, new Vector3(-0.1f + 0.1f * i, 0.08f, 0), BUTTON, "VictoryStar");
        level.victoryScreen.exitButton = Button("VictoryExitBtn", victoryObject, new Vector3(-0.15f, -0.08f, 0), BUTTON);
        level.victoryScreen.restartButton = Button("VictoryRestartBtn", victoryObject, new Vector3(0, -0.08f, 0), BUTTON);
        level.victoryScreen.nextButton = Button("VictoryNextBtn", victoryObject, new Vector3(0.15f, -0.08f, 0), BUTTON);

        GameObject completeObject = Make("CompletePackageScreen", levelObject, new Vector3(0, 0, -0.95f));
        level.completePackageScreen = completeObject.AddComponent<CompletePackageScreen>();
        // One inactive full-screen button serves both as the background object and as the click
        // handler.
        TouchManager completeBackground = Button("CompletePackageBackground", completeObject, Vector3.zero, FullScreen, false);
        level.completePackageScreen.background = completeBackground.gameObject;
        level.completePackageScreen.clickHandler = completeBackground;
        level.completePackageScreen.fade = Plane("CompletePackageFade", completeObject, new Vector3(0, 0, -0.01f), FullScreen, "Fade", false);
        // The fade is not rotated, so its collider is flat, 1 by 1 with no depth, covering the
        // whole plane.
        level.completePackageScreen.fade.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0);
        UILabel completeLabel = Label("CompletePackageLabel", completeObject, new Vector3(0, 0.2f, -0.02f), false);
        completeLabel.text = "Chest complete!";
        level.completePackageScreen.label = completeLabel.gameObject;
        return level;
    }

    private static GameObject BuildShop()
    {
        // The shop root is inactive and its z -0.5 holds for every child it has.
        GameObject shopObject = Make("ShopScreen", null, new Vector3(0, 0, -0.5f), Vector3.one, false);
        ShopManager shop = shopObject.AddComponent<ShopManager>();
        shop.MenuButton = Button("ShopMenuBtn", shopObject, Vector3.zero, BUTTON);
        shop.RestorePurchaseButton = Button("RestorePurchaseBtn", shopObject, new Vector3(-0.43f, -0.25f, 0), BUTTON);
        string[] names = { "Buy5Hints", "Buy15Hints", "Buy30Hints", "Buy99Hints", "RemoveAds", "UnlockChests" };
        ShopItem[] items = new ShopItem[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Column is i % 3 and row is i / 3: for i = 4 the item lands at x 0 and y -0.1, giving
            // three across at -0.25, 0, 0.25 and two rows at 0.1 and -0.1.
            items[i] = Button<ShopItem>(names[i], shopObject, new Vector3(-0.25f + 0.25f * (i % 3), 0.1f - 0.2f * (i / 3), 0), new Vector3(0.15f, 0.15f, 0.15f));
            // Shop items get a BoxCollider, unlike the plain buttons made by Button.
            items[i].gameObject.AddComponent<BoxCollider>();
            // The price label's local offset is scaled by the item's 0.15, so it sits 0.09 below
            // the item's centre.
            items[i].priceLabel = Label(names[i] + "Price", items[i].gameObject, new Vector3(0, -0.6f, -0.01f));
        }
        // Fields are filled by the index order of names above, so the two must be changed
        // together.
        shop.buy5HintsButton = items[0];
        shop.buy15HintsButton = items[1];
        shop.buy30HintsButton = items[2];
        shop.buy99HintsButton = items[3];
        shop.removeAdsButton = items[4];
        shop.unlockChestsButton = items[5];
        return shopObject;
    }

    /// <summary>A prefab's root goes under the inactive prefab holder first, so nothing in it wakes.</summary>
    private static GameObject Prefab(string path)
    {
        // The root takes the last path part as its name: "Prefabs/Obstacles/Reef01" gives
        // "Reef01"; a path with no slash gives -1 + 1 = 0 and keeps the whole path.
        GameObject root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Resources.RegisterPrefab(path, root);
        return root;
    }

    /// <summary>A template plane: a root with one child that has a Renderer.</summary>
    private static GameObject Template(string name)
    {
        GameObject root = Resources.Load("Templates/" + name) as GameObject;
        if (root == null)
        {
            // Registered only when Resources.Load finds nothing, so a second call with the same
            // name returns the first root.
            root = Prefab("Templates/" + name);
            Plane("Plane", root, Vector3.zero, Vector3.one, "Blank");
        }
        return root;
    }

    /// <summary>A picture object: the child that RenderHelper.ChangeTexture finds by its name + "Picture".</summary>
    private static GameObject Picture(GameObject parent, string texture)
    {
        // "BodyPicture" is "Body" + "Picture"; the caller gets the Body object, not the plane.
        GameObject body = Make("Body", parent, Vector3.zero);
        Plane("BodyPicture", body, Vector3.zero, Vector3.one, texture);
        return body;
    }

    private static void RegisterPrefabs()
    {
        Plane("Plane", Prefab("Prefabs/BasicPlane"), Vector3.zero, Vector3.one, "Blank");
        Prefab("Prefabs/TextPrefab").AddComponent<UILabel>();
        foreach (string state in new[] { "Opened", "Locked" })
        {
            GameObject pack = Prefab("Prefabs/PackButton" + state);
            pack.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
            // Each pack button root carries the Renderer and TouchManager itself, at a quarter
            // scale, with no texture set here.
            pack.AddComponent<Renderer>();
            pack.AddComponent<TouchManager>();
        }

        GameObject titleObject = Prefab("Prefabs/PackTitle");
        PackTitle title = titleObject.AddComponent<PackTitle>();
        title.title = Label("PackName", titleObject, Vector3.zero);
        // The lock and star icons share one position; each has its own label as a child.
        title.lockedObject = Plane("PackLocked", titleObject, new Vector3(0, -0.04f, 0), BUTTON, "Lock");
        title.lockedText = Label("StarsToOpen", title.lockedObject, Vector3.zero);
        title.openedObject = Plane("PackOpened", titleObject, new Vector3(0, -0.04f, 0), BUTTON, "Star");
        title.openedText = Label("PackStars", title.openedObject, Vector3.zero);

        GameObject buttonObject = Prefab("Prefabs/LevelBtn");
        LevelButton levelButton = buttonObject.AddComponent<LevelButton>();
        levelButton.buttonManager = Button("LevelButton", buttonObject, Vector3.zero, BUTTON);
        // The locked icon and number label stack at z -0.01 and -0.02, in front of the button.
        levelButton.lockedIcon = Plane("LevelLocked", buttonObject, new Vector3(0, 0, -0.01f), BUTTON, "LevelLocked");
        levelButton.numberLabel = Label("LevelNumberLabel", buttonObject, new Vector3(0, 0, -0.02f));
        GameObject bar = Make("ScoresBar", buttonObject, new Vector3(0, -0.06f, -0.01f));
        levelButton.scoresBar = bar.AddComponent<ScoresBar>();
        levelButton.scoresBar.scoresIcons = new GameObject[3];
        for (int i = 0; i < 3; i++)
            levelButton.scoresBar.scoresIcons[i] = Plane("ScoresIcon" + (i + 1), bar, new Vector3(-0.03f + 0.03f * i, 0, 0), Vector3.one * 0.03f, "levelComplete");

        GameObject animationObject = Prefab("Prefabs/PackageOpenAnimation");
        PackageOpenAnimation animation = animationObject.AddComponent<PackageOpenAnimation>();
        animation.fade = Plane("PackageOpenFade", animationObject, Vector3.zero, FullScreen, "Fade");
        // The same flat collider as the complete-package fade, across the full screen.
        animation.fade.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0);
        animation.animation = Plane("PackageOpenFrames", animationObject, new Vector3(0, 0, -0.01f), new Vector3(0.5f, 0.5f, 0.5f), "Blank");

        foreach (string set in new[] { "Reef", "Battle", "Kraken", "Storm" })
            for (int i = 1; i <= 3; i++)
            {
                // The "00" format pads to two digits, so the names run Reef01 to Storm03, twelve
                // obstacles in all.
                string name = set + i.ToString("00");
                GameObject obstacleObject = Prefab("Prefabs/Obstacles/" + name);
                Obstacle obstacle = obstacleObject.AddComponent<Obstacle>();
                obstacle.PictureObject = Picture(obstacleObject, "Obstacles/" + name);
                // Idle frames are the picture name with "_1" and "_2".
                obstacle.idleAnimation = new[] { Tex("Obstacles/" + name + "_1"), Tex("Obstacles/" + name + "_2") };
            }

        for (int i = 1; i <= 12; i++)
            foreach (string kind in new[] { "Pirates/Pirate", "Fish/Fish" })
            {
                // Twelve of each kind, 24 in all; a name like "Pirates/Pirate05" gives the path
                // Prefabs/Characters/Pirates/Pirate05 and a root named "Pirate05".
                string name = kind + i.ToString("00");
                GameObject characterObject = Prefab("Prefabs/Characters/" + name);
                Character character = characterObject.AddComponent<Character>();
                character.PictureObject = Picture(characterObject, "Characters/" + name);
                character.BasicTexture = Tex("Characters/" + name);
                character.SelectedTexture = Tex("Characters/" + name + "Selected");
                character.ErrorTexture = Tex("Characters/" + name + "Error");
                character.idleAnimation = new[] { Tex("Characters/" + name + "Idle1"), Tex("Characters/" + name + "Idle2") };
                // Only fish whose number leaves 1 when divided by 3 are double: Fish01, Fish04,
                // Fish07 and Fish10.
                character.IsDouble = kind == "Fish/Fish" && i % 3 == 1;
            }
    }
}
