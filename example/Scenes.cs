// The scenes the Unity editor would hold, built in code with plain inspector values and blank
// placeholder art: "MainMenu", "Loading" and "Level1", and the prefabs they use.
using System;
using System.Reflection;
using UnityEngine;
using AdditionnalCollection;

/// <summary>
/// Builds every asset and scene in code. Register hands BuildPrefabs to StandIn.Build and registers
/// one builder per scene. The builders read the static prefab fields below, so they rely on
/// BuildPrefabs having filled them before a scene loads.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Prefab assets built once by BuildPrefabs and handed to the managers of each scene.
    /// </summary>
    static GameObject goRootPrefab;
    static TWEAK_FadeToBlack scrptFadePrefab;
    static GUI_Home scrptHome;
    static GUI_Home2 scrptHome2;
    static GUI_Billz scrptBillz;
    static GUI_Options scrptOptions;
    static GUI_Achievements scrptAchievements;
    static GUI_Login scrptLogin;
    static GUI_Confirmation scrptConfirmation;
    static GUI_Loading scrptLoading;
    static GUI_HighScore scrptHighScore;
    static GUI_Waiter scrptWaiter;
    static GUI_Inscription scrptInscription;
    static GUI_Nonos scrptNonos;
    static GUI_Cursor scrptCursor;
    static GUI_RateMe scrptRateMe;
    static GUI_HUD scrptHUD;
    static GUI_End scrptEnd;
    /// <summary>
    /// Pool order: [0] BlockI, [1] Block, malus prefabs from index 2, then the coin second to last
    /// and the nonos bonus last. BuildLevel picks the pool counts by these positions.
    /// </summary>
    static AI_GameElement[] tPoolPrefabs;
    static AI_Malus[] tMalusPrefabs;
    static GameObject goPlayerPrefab;

    /// <summary>Builds the prefabs (assets) and registers the three scenes.</summary>
    public static void Register()
    {
        // Scene builders read the fields that BuildPrefabs sets, so prefab building is passed to
        // StandIn.Build before any scene is registered.
        StandIn.Build(BuildPrefabs);
        StandIn.RegisterScene("MainMenu", BuildMainMenu);
        StandIn.RegisterScene("Loading", BuildLoading);
        StandIn.RegisterScene("Level1", BuildLevel);
    }

    #region Helpers
    /// <summary>
    /// Creates an empty object parented under _goParent.
    /// </summary>
    static GameObject Child(GameObject _goParent, string _sName)
    {
        GameObject go = new GameObject(_sName);
        go.transform.parent = _goParent.transform;
        return go;
    }

    /// <summary>Gives every empty public field a child made for it, as a designer does in the inspector.</summary>
    static void Fill(Component _scrpt)
    {
        // Only public instance fields that are still null and not marked HideInInspector are
        // filled. Value-type fields are never null, so they are skipped, and so are fields a setup
        // action already set.
        foreach (FieldInfo field in _scrpt.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = field.FieldType;
            if (field.GetValue(_scrpt) != null || field.IsDefined(typeof(HideInInspector), true))
                continue;
            // A part array gets five parts named after the field plus an index, for example
            // goStar0 to goStar4; a single part gets one part named after the field.
            if (type.IsArray && IsPart(type.GetElementType()))
            {
                Array tParts = Array.CreateInstance(type.GetElementType(), 5);
                for (int i = 0; i < tParts.Length; i++)
                    tParts.SetValue(Part(_scrpt.gameObject, field.Name + i, type.GetElementType()), i);
                field.SetValue(_scrpt, tParts);
            }
            else if (IsPart(type))
                field.SetValue(_scrpt, Part(_scrpt.gameObject, field.Name, type));
        }
    }

    static bool IsPart(Type _type)
    {
        // A part is a GameObject or any Component except GUI_Base types and Camera, so Fill never
        // creates screens or cameras.
        return _type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type) && !typeof(GUI_Base).IsAssignableFrom(_type) && _type != typeof(Camera);
    }

    static object Part(GameObject _goOwner, string _sName, Type _type)
    {
        // A UIPanel field gets the owner's own panel, added if missing, rather than a child.
        if (_type == typeof(UIPanel))
            return _goOwner.GetComponent<UIPanel>() ?? _goOwner.AddComponent<UIPanel>();
        GameObject go = Child(_goOwner, _sName);
        if (_type == typeof(GameObject))
            return go;
        if (_type == typeof(Transform))
            return go.transform;
        // A field typed UITweener gets a TweenPosition component.
        Component scrpt = go.AddComponent(_type == typeof(UITweener) ? typeof(TweenPosition) : _type);
        if (scrpt is UIPopupList)
            ((UIPopupList)scrpt).eventReceiver = _goOwner;
        if (_type.Assembly == typeof(GUI_Base).Assembly)
            Fill(scrpt);
        return scrpt;
    }

    static void MakeButton(GameObject _go, GameObject _goTarget, string _sFunction)
    {
        // UIButton, a UIButtonMessage that calls _sFunction on _goTarget, and a BoxCollider.
        // Host.Press only clicks buttons whose collider is enabled or absent.
        _go.AddComponent<UIButton>();
        UIButtonMessage scrptMessage = _go.AddComponent<UIButtonMessage>();
        scrptMessage.target = _goTarget;
        scrptMessage.functionName = _sFunction;
        _go.AddComponent<BoxCollider>();
    }

    /// <summary>A screen prefab: its component, a panel, its parts, and a button "BtnX" for each OnBtnX method.</summary>
    static T Screen<T>(Action<T> _fctSetup = null) where T : GUI_Base
    {
        // Order: asset, panel, component, then the setup action, so fields it sets are kept by
        // Fill, then Fill, then the buttons.
        GameObject go = StandIn.Asset(typeof(T).Name);
        go.AddComponent<UIPanel>();
        T scrpt = go.AddComponent<T>();
        if (_fctSetup != null)
            _fctSetup(scrpt);
        Fill(scrpt);
        foreach (MethodInfo method in typeof(T).GetMethods(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!method.Name.StartsWith("OnBtn") || method.GetParameters().Length > 0)
                continue;
            // "OnBtnPlayClicked" becomes "BtnPlay"; the "Cliked" spelling is removed the same way.
            // Only public methods without parameters get a button.
            string sName = "Btn" + method.Name.Substring(5).Replace("Clicked", "").Replace("Cliked", "");
            FieldInfo field = typeof(T).GetField("go" + sName);
            // When the screen has a field "go" plus the button name, that object, set by setup or
            // Fill, becomes the button; otherwise a new child is created. Either way it is renamed
            // to the button name, which Host.Named matches.
            GameObject goButton = field != null ? (GameObject)field.GetValue(scrpt) : Child(go, sName);
            goButton.name = sName;
            MakeButton(goButton, go, method.Name);
        }
        return scrpt;
    }

    static T Prefab<T>(string _sName) where T : Component
    {
        // Like Screen but without a panel or buttons: an asset with one component and its filled
        // parts.
        T scrpt = StandIn.Asset(_sName).AddComponent<T>();
        Fill(scrpt);
        return scrpt;
    }

    public static BoxCollider Box(GameObject _go, Vector3 _vCenter, Vector3 _vSize)
    {
        // Every box made here is a trigger; blocks, maluses, bonuses, the player and tutorial
        // steps all use it.
        BoxCollider scrptBox = _go.AddComponent<BoxCollider>();
        scrptBox.center = _vCenter;
        scrptBox.size = _vSize;
        scrptBox.isTrigger = true;
        return scrptBox;
    }
    #endregion

    #region Prefabs
    static void BuildPrefabs()
    {
        goRootPrefab = StandIn.Asset("UI Root");
        // The UI root is tagged "GUIRoot", and its camera child below is tagged "GUICamera".
        goRootPrefab.tag = "GUIRoot";
        UIRoot scrptRoot = goRootPrefab.AddComponent<UIRoot>();
        scrptRoot.scrptAtlas = Child(goRootPrefab, "Atlas");
        scrptRoot.scrptFont = Child(goRootPrefab, "Font");
        scrptRoot.scrptFont2 = Child(goRootPrefab, "Font2");
        foreach (GameObject goAtlas in new[] { scrptRoot.scrptAtlas, scrptRoot.scrptFont, scrptRoot.scrptFont2 })
            Fill(goAtlas.AddComponent<TWEAK_AtlasSwitcher>());
        GameObject goCamera = Child(goRootPrefab, "Camera");
        goCamera.tag = "GUICamera";
        goCamera.AddComponent<Camera>();

        scrptFadePrefab = Prefab<TWEAK_FadeToBlack>("FadeToBlack");

        scrptHome = Screen<GUI_Home>();
        scrptHome2 = Screen<GUI_Home2>();
        scrptBillz = Screen<GUI_Billz>(s =>
        {
            // Five pack objects, each with a buy button that calls OnBtnBillzClicked on the
            // screen. These arrays are set before Fill runs, so Fill keeps them instead of adding
            // its own five.
            s.goBtnPack = new GameObject[5];
            s.tscrptBtnBillz = new GUI_ButtonBillz[5];
            for (int i = 0; i < 5; i++)
            {
                s.goBtnPack[i] = Child(s.gameObject, "Pack" + i);
                GameObject goBuy = Child(s.goBtnPack[i], "BtnBuyPack" + i);
                s.tscrptBtnBillz[i] = goBuy.AddComponent<GUI_ButtonBillz>();
                MakeButton(goBuy, s.gameObject, "OnBtnBillzClicked");
            }
        });
        scrptOptions = Screen<GUI_Options>();
        scrptAchievements = Screen<GUI_Achievements>();
        scrptLogin = Screen<GUI_Login>();
        scrptConfirmation = Screen<GUI_Confirmation>(s =>
        {
            // Both confirmation buttons get a label child. They are set in setup, so Fill leaves
            // these four fields alone.
            s.goBtnLeft = Child(s.gameObject, "goBtnLeft");
            s.lblBtnLeft = Child(s.goBtnLeft, "lblBtnLeft").AddComponent<UILabel>();
            s.goBtnRight = Child(s.gameObject, "goBtnRight");
            s.lblBtnRight = Child(s.goBtnRight, "lblBtnRight").AddComponent<UILabel>();
        });
        scrptLoading = Screen<GUI_Loading>();
        // The tag is set after Screen returns, on the finished prefab.
        scrptLoading.gameObject.tag = "GUI_Loading";
        // The row prefab is built first so the high score screen's setup can reference it.
        GUI_HighScoreWindow scrptRow = Prefab<GUI_HighScoreWindow>("HighScoreRow");
        scrptHighScore = Screen<GUI_HighScore>(s => s.goHighScoreWindowPrefab = scrptRow.gameObject);
        scrptWaiter = Screen<GUI_Waiter>();
        scrptInscription = Screen<GUI_Inscription>();
        // Two boosts, both priced 100.
        scrptNonos = Screen<GUI_Nonos>(s => s.tBoosts = new[]
        {
            new AI_Boost { sId = "boost_billz_x2", boostType = eBoostType.BillzX2, iPrice = 100, sName = "Billz x2" },
            new AI_Boost { sId = "boost_nonos_x2", boostType = eBoostType.NoNosX2, iPrice = 100, sName = "Nonos x2" }
        });
        scrptCursor = Screen<GUI_Cursor>();
        scrptRateMe = Screen<GUI_RateMe>(s => s.sMarketUrl = "market://details?id=com.example.runner");
        TWEAK_BoostIcone scrptIcone = Prefab<TWEAK_BoostIcone>("BtnBoost");
        // The boost icon is made clickable with no target and then handed to the HUD screen as a
        // prefab.
        MakeButton(scrptIcone.gameObject, null, "OnBtnBoostClicked");
        scrptHUD = Screen<GUI_HUD>(s => s.goBtnIconeBoostPrefab = scrptIcone.gameObject);
        scrptEnd = Screen<GUI_End>();

        // Track, malus, bonus and player prefabs are built last, by BuildLevelPrefabs.
        BuildLevelPrefabs();
    }

    /// <summary>Blocks are 30 m long with three lanes 2 m apart; their trigger sits at their start.</summary>
    static void BuildLevelPrefabs()
    {
        // Both block prefabs get the same 30 m, three-lane shape.
        AI_Block scrptBlockI = Block(StandIn.Asset("BlockI"));
        AI_Block scrptBlock = Block(StandIn.Asset("Block"));
        // Seven maluses given as name, cell size and cell height.
        tMalusPrefabs = new[] { Malus("MalusLow1", 1, 0), Malus("MalusHigh1", 1, 1), Malus("MalusWall1", 1, 2),
            Malus("MalusLow2", 2, 0), Malus("MalusWall2", 2, 2), Malus("MalusLow3", 3, 0), Malus("MalusHigh3", 3, 1) };
        // 7 maluses + 4 gives 11 slots: blocks at 0–1, maluses at 2–8, coin at 9, nonos at 10.
        tPoolPrefabs = new AI_GameElement[tMalusPrefabs.Length + 4];
        tPoolPrefabs[0] = scrptBlockI;
        tPoolPrefabs[1] = scrptBlock;
        tMalusPrefabs.CopyTo(tPoolPrefabs, 2);
        tPoolPrefabs[tPoolPrefabs.Length - 2] = Bonus("Coin", eBonusType.Coins);
        tPoolPrefabs[tPoolPrefabs.Length - 1] = Bonus("Nonos", eBonusType.Nonos);

        goPlayerPrefab = StandIn.Asset("Player");
        AI_SplineFollower scrptFollower = goPlayerPrefab.AddComponent<AI_SplineFollower>();
        // The player follows splines with width 5 and a starting speed of 10.
        scrptFollower.fSplineWidth = 5;
        scrptFollower.fInitialSpeed = 10;
        goPlayerPrefab.AddComponent<AI_Player>();
        // A 1×2×1 trigger centred at y 1 spans y 0 to 2.
        Box(goPlayerPrefab, new Vector3(0, 1, 0), new Vector3(1, 2, 1));
    }

    public static AI_Block Block(GameObject _go)
    {
        AI_Block scrptBlock = _go.AddComponent<AI_Block>();
        scrptBlock.fLength = 30;
        scrptBlock.tscrptSplines = new BezierSplineComponent[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject goLane = Child(_go, "Lane" + i);
            // Lanes sit at x = (i − 1) × 2, that is −2, 0 and 2.
            goLane.transform.localPosition = new Vector3((i - 1) * 2, 0, 0);
            scrptBlock.tscrptSplines[i] = goLane.AddComponent<BezierSplineComponent>();
            // Each lane's spline runs straight along local z through 0, 10, 20 and 30, matching
            // fLength.
            scrptBlock.tscrptSplines[i].tControlPoints = new[] { Vector3.zero, new Vector3(0, 0, 10), new Vector3(0, 0, 20), new Vector3(0, 0, 30) };
        }
        // The trigger covers z 0 to 1 and x −3 to 3, so all three lanes meet it at the block's
        // start.
        Box(_go, new Vector3(0, 1, 0.5f), new Vector3(6, 2, 1));
        return scrptBlock;
    }

    static AI_Malus Malus(string _sName, int _iCellSize, int _iCellHeight)
    {
        AI_Malus scrptMalus = StandIn.Asset(_sName).AddComponent<AI_Malus>();
        scrptMalus.iCellSize = _iCellSize;
        scrptMalus.iCellHeight = _iCellHeight;
        // Width = cell size × 2 − 0.4: size 1 gives 1.6, size 2 gives 3.6, size 3 gives 5.6,
        // leaving a gap of 0.4 within lanes 2 m apart.
        Box(scrptMalus.gameObject, new Vector3(0, 1, 0), new Vector3(_iCellSize * 2 - 0.4f, 2, 1));
        return scrptMalus;
    }

    static AI_Bonus Bonus(string _sName, eBonusType _type)
    {
        AI_Bonus scrptBonus = StandIn.Asset(_sName).AddComponent<AI_Bonus>();
        scrptBonus.bonusType = _type;
        // A unit trigger centred at y 1 spans y 0.5 to 1.5.
        Box(scrptBonus.gameObject, new Vector3(0, 1, 0), Vector3.one);
        return scrptBonus;
    }
    #endregion

    #region Scenes
    /// <summary>The kept managers are made on the first visit only; the sound object is tagged for the screens.</summary>
    static void BuildMainMenu()
    {
        // The network manager is the last component added, so finding one means the managers
        // object already exists.
        if (UnityEngine.Object.FindObjectOfType(typeof(LANROREX_NetworkManager)) == null)
        {
            GameObject goManagers = new GameObject("Managers");
            // BuildLevel finds TWEAK_Sound through this "GlobaleSound" tag.
            goManagers.tag = "GlobaleSound";
            LANROREX_Sound scrptSound = goManagers.AddComponent<LANROREX_Sound>();
            // The clip "music" matches sMusicName below, and coin_1 to coin_5 match the bonus
            // sound names BuildLevel gives the game manager.
            scrptSound.acSounds = new[] { new AudioClip("_default", 0.2f), new AudioClip("hud_switch", 0.3f), new AudioClip("gamePlay_nonos", 0.4f),
                new AudioClip("coin_1", 0.3f), new AudioClip("coin_2", 0.3f), new AudioClip("coin_3", 0.3f), new AudioClip("coin_4", 0.3f),
                new AudioClip("coin_5", 0.3f), new AudioClip("music", 90f) };
            goManagers.AddComponent<TWEAK_Sound>().sMusicName = "music";
            goManagers.AddComponent<LANROREX_DataManager>();
            goManagers.AddComponent<LANROREX_StoreKit>().sPublicKey = "YOUR_GOOGLE_PLAY_KEY";
            goManagers.AddComponent<LANROREX_ShareManager>();
            goManagers.AddComponent<LANROREX_NetworkManager>();
        }
        LANROREX_MainMenu scrptMenu = new GameObject("MainMenu").AddComponent<LANROREX_MainMenu>();
        // The main menu gets the root, the fade and every screen prefab except the HUD and End
        // screens.
        scrptMenu.goRoot = goRootPrefab;
        scrptMenu.scrptFadeToBlackPrefab = scrptFadePrefab;
        scrptMenu.scrptGUIHomePrefab = scrptHome;
        scrptMenu.scrptGUIBillzPrefab = scrptBillz;
        scrptMenu.scrptGUIOptionsPrefab = scrptOptions;
        scrptMenu.scrptGUIHome2Prefab = scrptHome2;
        scrptMenu.scrptGUIAchievementsPrefab = scrptAchievements;
        scrptMenu.scrptGUILoginPrefab = scrptLogin;
        scrptMenu.scrptGUIConfirmationPrefab = scrptConfirmation;
        scrptMenu.scrptGUILoadingPrefab = scrptLoading;
        scrptMenu.scrptGUIHighScorePrefab = scrptHighScore;
        scrptMenu.scrptGUIWaiterPrefab = scrptWaiter;
        scrptMenu.scrptGUIIncriptionPrefab = scrptInscription;
        scrptMenu.scrptGUINonosPrefab = scrptNonos;
        scrptMenu.scrptGUICursorPrefab = scrptCursor;
        scrptMenu.scrptGUIRateMePrefab = scrptRateMe;
    }

    static void BuildLoading()
    {
        GameObject go = new GameObject("Benchmark");
        LANROREX_BenchmarkMenu scrptMenu = go.AddComponent<LANROREX_BenchmarkMenu>();
        scrptMenu.goRoot = goRootPrefab;
        scrptMenu.scrptFadeToBlackPrefab = scrptFadePrefab;
        scrptMenu.scrptGUILoadingPrefab = scrptLoading;
        LANROREX_Benchmark scrptBenchmark = go.AddComponent<LANROREX_Benchmark>();
        scrptBenchmark.text = go.AddComponent<GUIText>();
        // Update interval 0.5 and rest interval 0.25.
        scrptBenchmark.fUpdateInterval = 0.5f;
        scrptBenchmark.fRestInterval = 0.25f;
        // The benchmark objects are the Benchmark object's own transform, and both high and medium
        // object lists are empty.
        scrptBenchmark.trsfBenchmarkObjs = go.transform;
        scrptBenchmark.trsfHighObjs = new Transform[0];
        scrptBenchmark.trsfMediumObjs = new Transform[0];
        // One cull distance for each of Unity's 32 layers, all left at 0.
        scrptBenchmark.tLayersCullDistancesLow = new float[32];
        scrptBenchmark.bSetFogDistance = true;
        scrptMenu.scrptBenchmark = scrptBenchmark;
        // The benchmark camera sits on its own "Main Camera" object.
        scrptMenu.camBenchmark = new GameObject("Main Camera").AddComponent<Camera>();
    }

    static void BuildLevel()
    {
        new GameObject("Spawner").tag = "Spawner";
        GameObject goTutorialSpawner = new GameObject("SpawnerTutorial");
        goTutorialSpawner.tag = "SpawnerTutorial";
        // The tutorial spawner is at x 100, the same x where BuildTutorialTrack places its blocks.
        goTutorialSpawner.transform.position = new Vector3(100, 0, 0);
        BuildTutorialTrack();

        LANROREX_PoolManager scrptPool = new GameObject("Pool").AddComponent<LANROREX_PoolManager>();
        scrptPool.tObjects = tPoolPrefabs;
        scrptPool.tiNbObjectInPool = new int[tPoolPrefabs.Length];
        for (int i = 0; i < tPoolPrefabs.Length; i++)
            scrptPool.tiNbObjectInPool[i] = i == 0 ? 1 : i == 1 ? 10 : i == tPoolPrefabs.Length - 2 ? 30 : 6;

        LANROREX_MalusStore scrptMalusStore = new GameObject("MalusStore").AddComponent<LANROREX_MalusStore>();
        scrptMalusStore.tMalus = tMalusPrefabs;
        scrptMalusStore.iNbMalusPerDifficulty = 3;
        scrptMalusStore.iNbCombinationPerDifficulty = 4;
        // The three difficulty rows turn on one, two and then three weights of 0.34.
        scrptMalusStore.fDifficulty = new[] { new DifficultyStore { element = new[] { 0.34f, 0f, 0f } },
            new DifficultyStore { element = new[] { 0.34f, 0.34f, 0f } }, new DifficultyStore { element = new[] { 0.34f, 0.34f, 0.34f } } };

        LANROREX_DifficultyManager scrptDifficulty = new GameObject("Difficulty").AddComponent<LANROREX_DifficultyManager>();
        // Two distance thresholds, 150 then 500, in ascending order.
        scrptDifficulty.tiDistanceSteps = new[] { 150, 500 };

        LANROREX_BlockPlacer scrptPlacer = new GameObject("BlockPlacer").AddComponent<LANROREX_BlockPlacer>();
        scrptPlacer.scrptMalusStore = scrptMalusStore;
        scrptPlacer.scrptDifficultyManager = scrptDifficulty;
        // These names match the bonus assets "Coin" and "Nonos" built in BuildLevelPrefabs.
        scrptPlacer.sCoinName = "Coin";
        scrptPlacer.sNonosName = "Nonos";
        scrptPlacer.fNonosChance = 0.15f;

        GameObject goCamera = new GameObject("Main Camera");
        goCamera.AddComponent<Camera>();
        new GameObject("Input").AddComponent<LANROREX_InputManager>();

        GameObject goAdverts = new GameObject("Advertising");
        AdvertisingManager scrptAdverts = goAdverts.AddComponent<AdvertisingManager>();
        scrptAdverts.androidAppID = "runner-android";
        scrptAdverts.androidWallID = "4242";
        // Ads are set 120 seconds apart and every 3 calls.
        goAdverts.AddComponent<TimeAdvertisingHandler>().secondsBetweenAds = 120;
        goAdverts.AddComponent<FrequencyAdvertisingHandler>().numberOfCallBetweenAds = 3;

        LANROREX_InGameMenu scrptMenu = new GameObject("InGameMenu").AddComponent<LANROREX_InGameMenu>();
        scrptMenu.goRoot = goRootPrefab;
        scrptMenu.scrptFadeToBlackPrefab = scrptFadePrefab;
        scrptMenu.scrptGUIHUDPrefab = scrptHUD;
        scrptMenu.scrptGUIEndPrefab = scrptEnd;
        scrptMenu.scrptGUIWaiterPrefab = scrptWaiter;
        scrptMenu.scrptGUIConfirmationPrefab = scrptConfirmation;
        scrptMenu.scrptGUIBillzPrefab = scrptBillz;
        scrptMenu.scrptGUIHighScorePrefab = scrptHighScore;
        scrptMenu.scrptGUIOptionsPrefab = scrptOptions;
        scrptMenu.scrptGUILoginPrefab = scrptLogin;
        scrptMenu.scrptGUIInscriptionPrefab = scrptInscription;
        scrptMenu.scrptGUINonosPrefab = scrptNonos;
        // Fill runs after the prefab references are set, so only the remaining empty part fields
        // get new children.
        Fill(scrptMenu);

        LANROREX_VariableStore scrptStore = new GameObject("VariableStore").AddComponent<LANROREX_VariableStore>();
        scrptStore.scrptBlockPlacer = scrptPlacer;
        // The camera object made above also receives the LANROREX_Camera component the variable
        // store holds.
        scrptStore.scrptCamera = goCamera.AddComponent<LANROREX_Camera>();
        scrptStore.scrptInGameMenu = scrptMenu;
        scrptStore.scrptPoolManager = scrptPool;
        scrptStore.scrptTutorial = new GameObject("Tutorial").AddComponent<LANROREX_Tutorial>();

        LANROREX_GameManager scrptGame = new GameObject("GameManager").AddComponent<LANROREX_GameManager>();
        scrptGame.fIntroDuration = 1.5f;
        // The tag lookup needs the managers from BuildMainMenu, so Level1 relies on MainMenu
        // having been loaded earlier in the same engine.
        scrptGame.scrptSound = GameObject.FindGameObjectWithTag("GlobaleSound").GetComponent<TWEAK_Sound>();
        scrptGame.sBonusSoundNames = new[] { "coin_1", "coin_2", "coin_3", "coin_4", "coin_5" };
        scrptGame.fPreLoadingTimeBetweenSwitchPooledGroup = 0.2f;
        scrptGame.goPlayerToInstantiate = goPlayerPrefab;
    }

    /// <summary>Scene blocks at x 100: a step zone for each move, the obstacle it clears, then the end.</summary>
    static void BuildTutorialTrack()
    {
        // Five steps, each on its own block; End gets a step zone but no obstacle.
        eTutorialStep[] tSteps = { eTutorialStep.Left, eTutorialStep.Right, eTutorialStep.Jump, eTutorialStep.Slide, eTutorialStep.End };
        for (int i = 0; i < tSteps.Length; i++)
        {
            GameObject goBlock = new GameObject("TutorialBlock" + i);
            // Blocks follow each other 30 m apart at z 0, 30, 60, 90 and 120, matching the block
            // length.
            goBlock.transform.position = new Vector3(100, 0, i * 30);
            Block(goBlock);
            GameObject goStep = Child(goBlock, "Step" + tSteps[i]);
            // Jump and slide last 6 m at the start speed: their hint comes 6 m before the bar.
            goStep.transform.localPosition = new Vector3(0, 0, tSteps[i] == eTutorialStep.Jump || tSteps[i] == eTutorialStep.Slide ? 14 : 8);
            goStep.AddComponent<AI_TutorialStep>().tutorialStep = tSteps[i];
            Box(goStep, new Vector3(0, 1, 0), new Vector3(6, 2, 1));
            // Height 0 for Jump, 1 for Slide and 2 for all other steps, which get walls.
            int iHeight = tSteps[i] == eTutorialStep.Jump ? 0 : tSteps[i] == eTutorialStep.Slide ? 1 : 2;
            if (tSteps[i] == eTutorialStep.End)
                continue;
            // Left and Right meet a wall on the lane they leave; Jump and Slide a bar across all lanes.
            bool bWall = iHeight == 2;
            GameObject goMalus = Child(goBlock, "Malus" + tSteps[i]);
            // The obstacle is 20 m into the block. Left meets a wall in the middle lane (x 0).
            // Right, which starts from the left lane after Left, meets a wall at x −2.
            goMalus.transform.localPosition = new Vector3(bWall && tSteps[i] == eTutorialStep.Right ? -2 : 0, 0, 20);
            AI_Malus scrptMalus = goMalus.AddComponent<AI_Malus>();
            // A wall fills one lane with a box 1.6 wide; a bar of cell size 3 is 5.6 wide,
            // spanning x −2.8 to 2.8 across all lanes.
            scrptMalus.iCellSize = bWall ? 1 : 3;
            scrptMalus.iCellHeight = iHeight;
            Box(goMalus, new Vector3(0, 1, 0), new Vector3(bWall ? 1.6f : 5.6f, 2, 1));
        }
    }
    #endregion
}
