using System;
using System.Linq;
using System.Threading;
using AdditionnalCollection;
using UnityEngine;
using Xunit;

/// <summary>The level, driven through the example host as a player would, in real time.</summary>
public class LevelTests
{
    /// <summary>
    /// Shares MenuTests.Find, which gives null when no such component is live, so the WaitFor
    /// conditions below can test for absence before the object exists.
    /// </summary>
    static T Find<T>() where T : Component => MenuTests.Find<T>();
    /// <summary>
    /// True as soon as the screen the game records as current is of type T, even while it is still
    /// sliding in, unlike MenuTests.On, which also waits for the slide to end.
    /// </summary>
    static bool Current<T>() where T : GUI_Base => LANROREX_StaticFunctions.scrptCurrentGui != null && LANROREX_StaticFunctions.scrptCurrentGui is T;
    static LANROREX_GameManager Game => Find<LANROREX_GameManager>();
    static AI_Player Player => Find<AI_Player>();
    /// <summary>
    /// First throws if the HUD has no label of that name, so a renamed label fails the test at once
    /// instead of comparing against nothing.
    /// </summary>
    static string HudLabel(string _sName) => Find<GUI_HUD>().GetComponentsInChildren<UILabel>().First(l => l.name == _sName).text;
    /// <summary>
    /// Only non-public instance fields are searched, so a public or renamed field gives null and a
    /// NullReferenceException here, and the cast throws if the field's type is not T.
    /// </summary>
    static T Field<T>(object _o, string _sName) => (T)_o.GetType().GetField(_sName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_o);

    /// <summary>Starts the example, skips or signs in a new account, and plays until the run is on (the quality level already measured).</summary>
    static void Play(RuntimePlatform _platform = RuntimePlatform.Android, bool _bNewUser = false, Action _fctBeforePlay = null)
    {
        Host.Start(_platform);
        // Android opens on the login screen and desktop platforms on home (see MenuTests), so
        // either is accepted before going on.
        Assert.True(Host.WaitFor(() => Current<GUI_Login>() || Current<GUI_Home>()));
        if (_bNewUser)
        {
            // A fresh account on the test server, so no earlier test's runs, boosts or billz carry
            // over to this one.
            Host.Type("inputLogin", MenuTests.NewUser());
            Host.Type("inputPassword", "bark1234");
            Host.Press("SignIn");
        }
        else if (_platform == RuntimePlatform.Android)
            Host.Press("Skip");
        Assert.True(Host.WaitFor(() => Current<GUI_Home>()));
        // Stored before Play, so the run does not go through the first-visit measurement that
        // Play_MeasuresOnTheFirstVisit checks, which leaves a value from 1 to 4 under this key.
        PlayerPrefs.SetInt("iQuality", 4);
        // Runs with home up and before Play, so boosts or prefs set here are in place when the run
        // starts.
        _fctBeforePlay?.Invoke();
        Assert.True(Host.Press("Play"));
        Assert.True(Host.WaitFor(() => Game != null && Game.state == eGameState.Play && Player != null, 25), Host.Show() + string.Join("\n", StandIn.Errors));
    }

    /// <summary>Puts pool elements of that prefab on the player's lane, _fAhead metres ahead, 1.5 m apart.</summary>
    static void PlaceAhead(string _sPrefab, float _fAhead, int _iCount = 1)
    {
        for (int i = 0; i < _iCount; i++)
        {
            AI_GameElement scrptElement = Find<LANROREX_PoolManager>().GetObject(_sPrefab);
            // Same x and y as the player, so the element is on its lane; with _fAhead 4 and three
            // items the offsets are 4, 5.5 and 7 m.
            scrptElement.transform.position = Player.transform.position + new Vector3(0, 0, _fAhead + i * 1.5f);
            // The element is placed first and activated after, so it comes up where the player
            // will meet it.
            scrptElement.ActivateObjectByPoolDuringInit(true);
        }
    }

    static void Lose()
    {
        // A wall 8 m ahead on the player's lane; the wait covers both the state change and the end
        // screen appearing, so callers can press its buttons right away.
        PlaceAhead("MalusWall1", 8);
        Assert.True(Host.WaitFor(() => Game.state == eGameState.EndGame && Find<GUI_End>() != null, 10));
    }

    [Fact]
    public void Play_MeasuresOnTheFirstVisit_ThenReplaysTheSavedLevel()
    {
        // iQuality is not stored here, unlike Play, so pressing Play goes through the Loading
        // scene before Level1 and leaves a measured value.
        Host.Start(RuntimePlatform.Android);
        Assert.True(Host.WaitFor(() => Current<GUI_Login>()));
        Host.Press("Skip");
        Assert.True(Host.WaitFor(() => Current<GUI_Home>()));
        Host.Press("Play");
        Assert.True(Host.WaitFor(() => Application.loadedLevelName == "Loading", 5));
        Assert.True(Host.WaitFor(() => Application.loadedLevelName == "Level1", 15));
        int iQuality = PlayerPrefs.GetInt("iQuality", -1);
        Assert.InRange(iQuality, 1, 4);

        // Second visit: Loading is entered directly with Level1 as its target, and the saved
        // quality must come back unchanged, so nothing is measured again.
        PlayerPrefs.SetString("LevelToLoad", "Level1");
        // Called outside StandIn.Step, so the scene changes at once; the two frames then let
        // Loading hand over to Level1.
        Application.LoadLevel("Loading");
        Host.Frame();
        Host.Frame();
        Assert.Equal("Level1", Application.loadedLevelName);
        Assert.Equal(iQuality, PlayerPrefs.GetInt("iQuality", -1));
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void Run_GoesThroughIntro_FollowsPlacedBlocks_AndCountsOnTheHud()
    {
        // A desktop start lands on home directly, so no Skip is pressed.
        Host.Start(RuntimePlatform.WindowsPlayer);
        Assert.True(Host.WaitFor(() => Current<GUI_Home>()));
        PlayerPrefs.SetInt("iQuality", 4);
        Host.Press("Play");
        // A state is added only when it differs from the last one recorded, so the list holds the
        // order of states, e.g. Preloading, Intro, Play, with no repeat per frame.
        var lStates = new System.Collections.Generic.List<eGameState>();
        Assert.True(Host.WaitFor(() =>
        {
            if (Game != null && (lStates.Count == 0 || lStates.Last() != Game.state))
                lStates.Add(Game.state);
            return Game != null && Game.state == eGameState.Play;
        }, 25));
        Assert.Equal(new[] { eGameState.Preloading, eGameState.Intro, eGameState.Play }, lStates);

        AI_SplineFollower scrptFollower = Player.GetComponent<AI_SplineFollower>();
        float fStartZ = Player.transform.position.z;
        Host.Wait(2.5f);
        // Over 15 m in 2.5 s means more than 6 m/s on average, and the follower's speed must have
        // risen above its start value.
        Assert.True(Player.transform.position.z > fStartZ + 15);
        Assert.True(scrptFollower.fSpeed > scrptFollower.fInitialSpeed);
        // At least four blocks on the middle lane (x = 0) lie ahead of the player, so track is
        // being laid in front of the run.
        Assert.True(UnityEngine.Object.FindObjectsOfType(typeof(AI_Block)).Cast<AI_Block>().Count(b => b.transform.position.x == 0 && b.transform.position.z > Player.transform.position.z) >= 4);
        // The HUD shows the game's total distance followed by " m"; the next check rules out a HUD
        // still at zero.
        Assert.Equal(Game.GetTotalDistance() + " m", HudLabel("lblDistance"));
        Assert.NotEqual("0 m", HudLabel("lblDistance"));
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void Swipes_ChangeLane_Jump_AndSlide()
    {
        Play();
        Host.Swipe("left");
        // A left swipe must bring x to -2 within 0.1, and a right swipe back to 0, so lanes are 2
        // m apart.
        Assert.True(Host.WaitFor(() => Mathf.Abs(Player.transform.position.x + 2) < 0.1f, 1));
        Host.Swipe("right");
        Assert.True(Host.WaitFor(() => Mathf.Abs(Player.transform.position.x) < 0.1f, 1));
        Host.Swipe("up");
        // Checked with no wait after the swipe, so the jump has to start within the swipe's own
        // call.
        Assert.True(Player.GetIsJumping());
        Assert.True(Host.WaitFor(() => !Player.GetIsJumping(), 2));
        Host.Swipe("down");
        Assert.True(Player.GetIsSliding());
    }

    [Fact]
    public void ArrowKeys_SteerOnADesktopPlayer()
    {
        Play(RuntimePlatform.WindowsPlayer);
        Host.Key("right");
        Assert.True(Host.WaitFor(() => Mathf.Abs(Player.transform.position.x - 2) < 0.1f, 1));
        Host.Key("up");
        Assert.True(Player.GetIsJumping());
    }

    [Fact]
    public void Pickups_StepTheCoinPitch_CountNonos_AndDoubleWithTheBoost()
    {
        // The Billz x2 boost is bought before Play, so it is active for the whole run.
        Play(_fctBeforePlay: () => Find<LANROREX_DataManager>().AddBoost(new AI_Boost { sId = "boost_billz_x2", boostType = eBoostType.BillzX2, iPrice = 100 }));
        // Three coins at 4, 5.5 and 7 m, then one nonos at 10 m, all on the player's lane.
        PlaceAhead("Coin", 4, 3);
        PlaceAhead("Nonos", 10);
        var lPlayed = new System.Collections.Generic.HashSet<string>();
        Assert.True(Host.WaitFor(() =>
        {
            // Each clip heard on the GlobaleSound sources is collected while waiting, since a
            // short clip may stop before the wait ends; the wait ends once the private nonos count
            // reaches 1.
            foreach (AudioSource scrptSource in GameObject.FindGameObjectWithTag("GlobaleSound").GetComponents<AudioSource>())
                if (scrptSource.isPlaying)
                    lPlayed.Add(scrptSource.clip.name);
            return Field<int>(Game, "iNbNonos") == 1;
        }, 3));
        // Three coins doubled by the Billz x2 boost give X6.
        Assert.Equal("X6", HudLabel("lblCoins"));
        // coin_1 and coin_3 both played, so the pitch stepped up from one coin to the next.
        Assert.Contains("coin_1", lPlayed);
        Assert.Contains("coin_3", lPlayed);
        Assert.Contains("gamePlay_nonos", lPlayed);
    }

    [Fact]
    public void BoostIcons_ShowInTheHud_AndEachIsUsedOnce()
    {
        Play(_fctBeforePlay: () =>
        {
            Find<LANROREX_DataManager>().AddBoost(new AI_Boost { sId = "boost_billz_x2", boostType = eBoostType.BillzX2, iPrice = 100 });
            Find<LANROREX_DataManager>().AddBoost(new AI_Boost { sId = "boost_nonos_x2", boostType = eBoostType.NoNosX2, iPrice = 100 });
        });
        // One icon per boost bought, so two boosts give two icons.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(TWEAK_BoostIcone)).Length);
        Assert.True(Host.Press("BtnBoost"));
        // The result of this second press is not asserted; whatever it does, the used count must
        // stay at 1.
        Host.Press("BtnBoost");
        Assert.Equal(1, Field<int>(Game, "iNbUsedBoost"));
    }

    [Fact]
    public void PauseButton_AndBackKey_FreezeAndResumeTheRun()
    {
        Play();
        Host.Press("Pause");
        Assert.Equal(eGameState.Pause, Game.state);
        // Time scale 0 freezes the run, so the player's z must not move during the half second
        // below.
        Assert.Equal(0, Time.timeScale);
        float fZ = Player.transform.position.z;
        Host.Wait(0.5f);
        Assert.Equal(fZ, Player.transform.position.z);
        Assert.True(Find<LANROREX_InGameMenu>().lblPause.gameObject.activeInHierarchy);
        // Escape is the back key here and resumes the run with the time scale back at 1.
        Host.Key("escape");
        Assert.Equal(eGameState.Play, Game.state);
        Assert.Equal(1, Time.timeScale);
        // The run must be moving again, by more than 1 m, within the wait.
        Assert.True(Host.WaitFor(() => Player.transform.position.z > fZ + 1, 1));
    }

    [Fact]
    public void Tutorial_ForANewProfile_TeachesEachMove_ThenStartsTheRun()
    {
        Host.Start(RuntimePlatform.Android);
        Assert.True(Host.WaitFor(() => Current<GUI_Login>()));
        Host.Type("inputLogin", MenuTests.NewUser());
        Host.Type("inputPassword", "bark1234");
        Host.Press("SignIn");
        Assert.True(Host.WaitFor(() => Current<GUI_Home>()));
        PlayerPrefs.SetInt("iQuality", 4);
        Host.Press("Play");
        // Each hint must be on screen before its swipe is sent; the step name is the failure
        // message, so a stuck tutorial names the step.
        foreach (var step in new[] { ("TUTORIAL_LEFT", "left"), ("TUTORIAL_RIGHT", "right"), ("TUTORIAL_JUMP", "up"), ("TUTORIAL_SLIDE", "down") })
        {
            Assert.True(Host.WaitFor(() => Find<LANROREX_InGameMenu>()?.lblTutorialHint.text == Language.Get(step.Item1), 30), step.Item1);
            Host.Swipe(step.Item2);
        }
        // The read defaults to 1, so only a stored 0 passes: the tutorial records itself as done.
        Assert.True(Host.WaitFor(() => PlayerPrefs.GetInt("bNeedTutorial", 1) == 0, 10));
        Assert.True(Host.WaitFor(() => Game.state == eGameState.Play && Player.transform.position.x < 50, 10));
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void Losing_ShowsRanksAndAchievementsFromTheServer_AndSharesTheRun()
    {
        // A new account has server ranks and achievements to show; storing bNeedTutorial 0 skips
        // the tutorial a new profile would otherwise get.
        Play(_bNewUser: true, _fctBeforePlay: () => PlayerPrefs.SetInt("bNeedTutorial", 0));
        Lose();
        GUI_End scrptEnd = Find<GUI_End>();
        // The rank label starts empty and is filled once the server's answer arrives.
        Assert.True(Host.WaitFor(() => scrptEnd.lblRankScore.text != "", 5));
        Assert.Contains(Language.Get("RESULTS_DISTANCEUNIT"), scrptEnd.lblDistance.text);
        Assert.True(Host.WaitFor(() => scrptEnd.scrptAchivementWindow.goWindow.activeInHierarchy, 5));
        Assert.False(string.IsNullOrEmpty(scrptEnd.scrptAchivementWindow.lblName.text));
        // Shown again after the leaderboard, the screen still shows the pending achievements one by one.
        Assert.True(Host.Press("HighScore"));
        Host.Wait(1);
        Assert.True(Host.Press("Back"));
        Host.Wait(1);
        // Three achievements are unlocked while the end screen is up; the window must then reach
        // "Long walk", the name of distance_500.
        foreach (string sId in new[] { "first_run", "distance_500", "coins_50" })
            LANROREX_StaticFunctions.GetDataManager().AchievementUnlocked(sId);
        Assert.True(Host.Press("Share"));
        // The post's text starts with the localized first part of the score message.
        Assert.Contains(StandIn.Log, l => l.StartsWith("Facebook: stream.publish posted: " + Language.Get("SHARE_SHARE_GAME_TEXT_SCORE_PART1")));
        Assert.True(Host.WaitFor(() => scrptEnd.scrptAchivementWindow.lblName.text == "Long walk", 6));
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void EveryThirdEnd_ShowsAnAdvert_AndRecordsItsTime()
    {
        Play();
        // A stored count of 2 makes this end the third, which shows an advert.
        EncryptedPlayerPrefs.SetInt("number_of_call", 2);
        Lose();
        Assert.Contains("Vungle: advert displayed", StandIn.Log);
        // The advert's time is saved, so right after it no further advert may be displayed.
        Assert.NotEqual("0", EncryptedPlayerPrefs.GetString("time_of_the_last_ad", "0"));
        Assert.False(Find<TimeAdvertisingHandler>().CanDisplayAd());
        Find<AdvertisingManager>().DisplaySmartWall();
        // The smart wall opens a URL ending in its site id.
        Assert.Contains(StandIn.Log, l => l.StartsWith("OpenURL: ") && l.EndsWith("siteid=4242"));
    }

    [Fact]
    public void WithNoVideo_TheEndScreenComesAfterTheWait()
    {
        Play();
        EncryptedPlayerPrefs.SetInt("number_of_call", 2);
        VungleAndroid.SetVideoAvailableForTests(false);
        try
        {
            // A nonos is picked up first, so the run has one to add when it ends.
            PlaceAhead("Nonos", 3);
            PlaceAhead("MalusWall1", 8);
            Assert.True(Host.WaitFor(() => Game.state == eGameState.EndGame, 5));
            // Right after the run ends the end screen is not up yet; it must come within the
            // longer wait.
            Assert.Null(Find<GUI_End>());
            Assert.True(Host.WaitFor(() => Find<GUI_End>() != null, 12));
        }
        finally
        {
            VungleAndroid.SetVideoAvailableForTests(true);
        }
        Assert.DoesNotContain("Vungle: advert displayed", StandIn.Log);
        // No advert was shown, so no time was saved and the default "0" comes back.
        Assert.Equal("0", EncryptedPlayerPrefs.GetString("time_of_the_last_ad", "0"));
        // A later advert's view no longer reaches this game manager: the end menu adds the run's nonos once.
        int iNonos = LANROREX_StaticFunctions.GetDataManager().GetNbNonos();
        VungleAndroid.displayAdvert();
        Host.Frame();
        // One frame after the advert call the nonos count is unchanged, and above 0 because of the
        // nonos picked up.
        Assert.True(iNonos > 0 && iNonos == LANROREX_StaticFunctions.GetDataManager().GetNbNonos());
    }

    [Fact]
    public void Restart_GoesThroughTheBoostShop_ToANewRun()
    {
        Play();
        Lose();
        Assert.True(Host.Press("Restart"));
        // Restart opens the boost shop with the game still frozen at time scale 0; Back leaves it
        // for the new run.
        Assert.True(Host.WaitFor(() => Find<GUI_Nonos>() != null, 2));
        Assert.Equal(0, Time.timeScale);
        Host.Press("Back");
        Assert.True(Host.WaitFor(() => Game.state == eGameState.Play, 5));
        // A new run starts near the beginning, under 20 m, rather than where the last one ended.
        Assert.True(Player.transform.position.z < 20);
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void BackFromTheEndScreen_ReturnsToTheMenu()
    {
        Play();
        Lose();
        Assert.True(Host.Press("GoBackToMenu"));
        Assert.True(Host.WaitFor(() => Application.loadedLevelName == "MainMenu" && Find<GUI_Home>() != null, 10));
        // Leaving the run for the menu sets the time scale back to 1.
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(StandIn.Errors);
    }

    /// <summary>A follower on plain blocks: game time running faster than the wall clock halts it.</summary>
    [Fact]
    public void ClockTamper_HaltsTheRun()
    {
        // A bare scene instead of the example: a spawner, 40 blocks 30 m apart on the middle lane,
        // and a player whose follower starts at speed 10.
        StandIn.Reset();
        AI_SplineFollower scrptFollower = null;
        StandIn.Build(() =>
        {
            new GameObject("Spawner").tag = "Spawner";
            for (int i = 0; i < 40; i++)
                Scenes.Block(new GameObject("Block" + i)).transform.position = new Vector3(0, 0, i * 30);
            GameObject goPlayer = new GameObject("Player");
            scrptFollower = goPlayer.AddComponent<AI_SplineFollower>();
            scrptFollower.fInitialSpeed = 10;
            Scenes.Box(goPlayer, new Vector3(0, 1, 0), new Vector3(1, 2, 1));
            goPlayer.AddComponent<AI_Player>();
            new GameObject("Input").AddComponent<LANROREX_InputManager>();
        });
        // The scene has no game manager, so the test starts the player, then the follower on the
        // spawner, then the spline itself.
        scrptFollower.GetComponent<AI_Player>().InitPlayer();
        scrptFollower.Init("Spawner");
        scrptFollower.StartSpline(true);
        float fPrevZ = -1;
        bool bHalted = false;
        var swWall = System.Diagnostics.Stopwatch.StartNew();
        // Real time first, so one check passes; then three times faster than the wall clock.
        while (!bHalted && swWall.Elapsed.TotalSeconds < 12)
        {
            Thread.Sleep(15);
            // 0.016 of game time per step with 15 ms sleeps keeps close to the wall clock for 5.5
            // s; after that 0.05 per step runs ahead of it.
            StandIn.Step(swWall.Elapsed.TotalSeconds < 5.5 ? 0.016f : 0.05f);
            // Halted means z did not change between two steps; fPrevZ starts at -1, and the loop
            // gives up after 12 s of wall time.
            bHalted = scrptFollower.transform.position.z == fPrevZ;
            fPrevZ = scrptFollower.transform.position.z;
        }
        Assert.True(bHalted);
    }

    [Fact]
    public void Sounds_PauseWithTheGame_AndFollowTheMuteOptions()
    {
        Play();
        PlaceAhead("Nonos", 3);
        AudioSource scrptSource = null;
        // The assignment inside the condition keeps the source found playing the nonos clip.
        Assert.True(Host.WaitFor(() => (scrptSource = GameObject.FindGameObjectWithTag("GlobaleSound").GetComponents<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip.name == "gamePlay_nonos")) != null, 2));
        Host.Press("Pause");
        float fTime = scrptSource.time;
        Host.Wait(0.2f);
        Assert.False(scrptSource.isPlaying);
        // A paused source keeps its playback position, so its time is unchanged after the wait.
        Assert.Equal(fTime, scrptSource.time);
        Host.Press("Pause");
        Assert.True(scrptSource.isPlaying);

        // The music source is picked by clip name, skipping sources with no clip.
        AudioSource scrptMusic = GameObject.FindGameObjectWithTag("GlobaleSound").GetComponents<AudioSource>().First(s => s.clip != null && s.clip.name == "music");
        Assert.True(scrptMusic.volume > 0);
        Lose();
        Host.Press("Options");
        Assert.True(Host.WaitFor(() => Find<GUI_Options>() != null, 2));
        Host.Press("Music");
        Host.Press("Sound");
        // Pressing Music and Sound on the end screen's options turns both volumes to 0.
        Assert.Equal(0, scrptMusic.volume);
        Assert.Equal(0, Find<LANROREX_Sound>().fGlobaleSoundVolume);
    }

    [Fact]
    public void FadeToBlack_AndResolutionChange_OnTheMenu()
    {
        Host.Start(RuntimePlatform.Android);
        LANROREX_MainMenu scrptMenu = Find<LANROREX_MainMenu>();
        Assert.True(Host.WaitFor(() => Current<GUI_Login>()));
        scrptMenu.FadeToBlack(0.1f, 0.1f, 0.1f);
        scrptMenu.FadeToBlack(0.1f, 0.1f);
        // Each FadeToBlack call makes its own fade, so two calls give two objects, and both are
        // gone within the wait.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(TWEAK_FadeToBlack)).Length);
        Assert.True(Host.WaitFor(() => Find<TWEAK_FadeToBlack>() == null, 2));

        // The atlas switcher is reached through the GUIRoot's UIRoot, the same object kept across
        // menu loads.
        TWEAK_AtlasSwitcher scrptAtlas = GameObject.FindGameObjectWithTag("GUIRoot").GetComponent<UIRoot>().scrptAtlas.GetComponent<TWEAK_AtlasSwitcher>();
        StandIn.SetScreen(1920, 1080);
        scrptMenu.ResolutionChanged();
        // 1920x1080 swaps in the HD atlas, and 800x480 the SD one.
        Assert.Same(scrptAtlas.atlasHD, scrptAtlas.atlasReference.replacement);
        StandIn.SetScreen(800, 480);
        scrptMenu.ResolutionChanged();
        Assert.Same(scrptAtlas.atlasSD, scrptAtlas.atlasReference.replacement);
        // A menu scene loaded again works on the kept root, not on its prefab.
        Application.LoadLevel("MainMenu");
        // One frame lets the reloaded MainMenu come up before its own menu object is used.
        Host.Frame();
        StandIn.SetScreen(1920, 1080);
        Find<LANROREX_MainMenu>().ResolutionChanged();
        Assert.Same(scrptAtlas.atlasHD, scrptAtlas.atlasReference.replacement);
    }
}
