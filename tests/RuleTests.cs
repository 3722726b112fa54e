// Rules of the game's classes that need no menu scene, each checked through the real classes.
using System.Collections.Generic;
using System.Linq;
using AdditionnalCollection;
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// One frame at 60 fps, about 0.0167 s; the tests pass it to StandIn.Step to advance a single
    /// frame.
    /// </summary>
    const float F = 1f / 60f;

    /// <summary>
    /// Builds a fresh GameObject with the given name and returns the component of type T that it
    /// adds to it.
    /// </summary>
    static T Make<T>(string sName) where T : Component
    {
        return new GameObject(sName).AddComponent<T>();
    }

    /// <summary>
    /// Reads the leading number of a HUD label. For example "X12 m" loses its leading X to give "12
    /// m", and splitting on the space leaves "12".
    /// </summary>
    static int Lead(string sLabel)
    {
        return int.Parse(sLabel.TrimStart('X').Split(' ')[0]);
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, -30f, 5f, eGesture.Left)]        // mostly horizontal swipe
    [InlineData(RuntimePlatform.Android, 20f, 20f, eGesture.Right)]       // diagonal swipe: none on touch, a tie goes horizontal
    [InlineData(RuntimePlatform.Android, 3f, -40f, eGesture.Down)]
    [InlineData(RuntimePlatform.Android, 3f, 3f, eGesture.None)]          // under 5 px: jitter
    [InlineData(RuntimePlatform.WindowsPlayer, 1f, 1f, eGesture.UpRight)] // keys give diagonals
    [InlineData(RuntimePlatform.WindowsPlayer, -1f, 0f, eGesture.Left)]
    public void InputMapsOneHeldSwipeOrKeyToOneGesture(RuntimePlatform platform, float fX, float fY, eGesture expected)
    {
        StandIn.Reset();
        StandIn.SetPlatform(platform);
        LANROREX_InputManager scrptInput = null;
        StandIn.Build(() => scrptInput = Make<LANROREX_InputManager>("Input"));
        List<eGesture> lGot = new List<eGesture>(), lRead = new List<eGesture>();
        scrptInput.evtGesture += g => lGot.Add(g);
        StandIn.SetAxis("Horizontal", fX);
        StandIn.SetAxis("Vertical", fY);
        // The swipe or key is held for two frames, yet the assertions accept at most one gesture
        // across both, so a held input must not repeat its gesture.
        for (int i = 0; i < 2; i++)
        {
            // Only touch platforms get a Touch each frame, with the swipe passed as the delta from
            // (300, 300); other platforms rely on the axes set above.
            if (platform == RuntimePlatform.Android)
                StandIn.SetTouches(new Touch(0, new Vector2(300, 300), new Vector2(fX, fY), TouchPhase.Moved));
            StandIn.Step(F);
            lRead.Add(scrptInput.GetSlideGesture());
        }
        // A None case expects no gesture at all; None entries are filtered out because the event
        // may also report None.
        Assert.Equal(expected == eGesture.None ? new eGesture[0] : new[] { expected }, lGot.Where(g => g != eGesture.None));
        Assert.Equal(lGot.Where(g => g != eGesture.None), lRead.Where(g => g != eGesture.None)); // readable on the frame it is made
    }

    [Fact]
    public void MalusStoreGivesEachDifficultyItsShareOfOneTwoAndThreeLaneMalus()
    {
        StandIn.Reset();
        // A fixed seed makes the random choice of malus repeatable between runs.
        Random.seed = 3;
        // Pairs of cell size and cell height. The last entry (size 1, height 3) is asserted never
        // to be handed out.
        int[,] tSizeHeight = { { 1, 0 }, { 1, 1 }, { 2, 2 }, { 3, 0 }, { 3, 1 }, { 4, 0 }, { 1, 3 } };
        AI_Malus[] tMalus = new AI_Malus[tSizeHeight.GetLength(0)];
        for (int i = 0; i < tMalus.Length; i++)
        {
            tMalus[i] = StandIn.Asset("Malus" + i).AddComponent<AI_Malus>();
            tMalus[i].iCellSize = tSizeHeight[i, 0];
            tMalus[i].iCellHeight = tSizeHeight[i, 1];
        }
        LANROREX_MalusStore scrptStore = null;
        StandIn.Build(() =>
        {
            scrptStore = Make<LANROREX_MalusStore>("MalusStore");
            scrptStore.tMalus = tMalus;
            scrptStore.iNbMalusPerDifficulty = 4;
            scrptStore.iNbCombinationPerDifficulty = 3;
            scrptStore.fDifficulty = new[] { new DifficultyStore { element = new[] { 1f, 0f, 0f } },
                new DifficultyStore { element = new[] { 0.5f, 0.5f, 0f } }, new DifficultyStore { element = new[] { 0.25f, 0.25f, 0.5f } },
                new DifficultyStore { element = new[] { 0.3f, 0.3f, 0.4f } } }; // 1.2, 1.2 and 1.6 malus: rounded at the running totals
        });
        StandIn.Step(F);
        // Sorted cell sizes expected per difficulty. Four malus at shares 0.3, 0.3 and 0.4 give
        // running totals 1.2, 2.4 and 4.0, which round to 1, 2 and 4. That means one, one and two
        // malus, so "1233" again.
        string[] tExpected = { "1111", "1122", "1233", "1233" };
        // Forty calls cycle the four difficulties ten times each, showing that the shares hold on
        // every draw and not just the first.
        for (int i = 0; i < 40; i++)
        {
            int iDifficulty = i % 4;
            AI_Malus[] tGot = scrptStore.GetMalusListByDifficulty(iDifficulty);
            // Sorting the sizes makes the check independent of the order in which the store
            // returns its malus.
            Assert.Equal(tExpected[iDifficulty], string.Concat(tGot.Select(m => m.iCellSize).OrderBy(s => s)));
            Assert.DoesNotContain(tMalus[6], tGot);
        }
    }

    [Fact]
    public void PoolHandsOutCopiesRefillsWhenEmptyAndTakesBackWhatItGave()
    {
        StandIn.Reset();
        AI_GameElement[] tPrefabs = { StandIn.Asset("BlockI").AddComponent<AI_GameElement>(), StandIn.Asset("Block").AddComponent<AI_GameElement>() };
        LANROREX_PoolManager scrptPool = null;
        StandIn.Build(() =>
        {
            scrptPool = Make<LANROREX_PoolManager>("Pool");
            scrptPool.tObjects = tPrefabs;
            // Pool sizes are given per prefab slot: one copy of BlockI and eight of Block.
            scrptPool.tiNbObjectInPool = new[] { 1, 8 };
        });
        StandIn.Run(0.7f);
        LANROREX_PoolManager.eObjectInPool block = LANROREX_PoolManager.eObjectInPool.BLOCK;
        List<AI_GameElement> lTaken = new List<AI_GameElement>();
        // Nine takes from an eight-copy pool, so the ninth must make the pool refill.
        for (int i = 0; i < 9; i++)
            lTaken.Add(scrptPool.GetObject(block));
        Assert.Equal(9, lTaken.Distinct().Count());
        // Every copy carries the pool flag, has type 1 (the slot of the Block prefab), starts
        // inactive and is never the prefab itself.
        Assert.All(lTaken, e => Assert.True(e.spawnedByPoolManager && e.type == 1 && !e.gameObject.activeSelf && e != tPrefabs[1]));
        // Copies are numbered by name, so the ninth made is Block_9.
        Assert.Equal("Block_9", lTaken[8].name);
        // The ninth take refilled a quarter (2): one fresh copy waits before the freed one.
        scrptPool.FreeObject(lTaken[0]);
        // Freeing the same copy twice; the takes that follow show it comes back only once.
        scrptPool.FreeObject(lTaken[0]);
        AI_GameElement scrptFresh = scrptPool.GetObject(block);
        Assert.DoesNotContain(scrptFresh, lTaken);
        Assert.Same(lTaken[0], scrptPool.GetObject(block));
        // Freed once only; by name an empty pool refills one copy.
        AI_GameElement scrptByName = scrptPool.GetObject("Block");
        Assert.True(scrptByName != lTaken[0] && scrptByName != scrptFresh);
        scrptPool.FreeObject(lTaken[1]);
        Assert.Same(lTaken[1], scrptPool.GetObject("Block"));
        // By index too: the one-copy pool refills when empty.
        Assert.NotSame(scrptPool.GetObject(0), scrptPool.GetObject(0));
    }

    static AdvertisingManager Adverts()
    {
        AdvertisingManager scrptAdverts = null;
        StandIn.Build(() =>
        {
            scrptAdverts = Make<AdvertisingManager>("Advertising");
            // A 120-second gap for the time rule and three calls between adverts for the frequency
            // rule; both tests below depend on these numbers.
            scrptAdverts.gameObject.AddComponent<TimeAdvertisingHandler>().secondsBetweenAds = 120;
            scrptAdverts.gameObject.AddComponent<FrequencyAdvertisingHandler>().numberOfCallBetweenAds = 3;
        });
        StandIn.Step(F);
        return scrptAdverts;
    }

    [Fact]
    public void FrequencyAdvertAllowsEveryThirdCall()
    {
        StandIn.Reset();
        AdvertisingManager scrptAdverts = Adverts();
        // ToList makes all seven queries run once, in order, before the comparison, because each
        // query advances the frequency count.
        IEnumerable<bool> tGot = Enumerable.Range(0, 7).Select(i => scrptAdverts.HaveToDisplayAd(AdvertisingManager.AdvertControl.BY_FREQUENCY)).ToList();
        // Calls three and six are allowed, so the count restarts after each allowed call.
        Assert.Equal(new[] { false, false, true, false, false, true, false }, tGot);
    }

    [Fact]
    public void TimeAdvertWaitsTheGapAfterADisplayedAdvert()
    {
        StandIn.Reset();
        AdvertisingManager scrptAdverts = Adverts();
        // With no advert shown yet, the time rule allows one at once.
        Assert.True(scrptAdverts.HaveToDisplayAd(AdvertisingManager.AdvertControl.BY_TIME));
        scrptAdverts.DisplayAd();
        // The advert's log line is checked only after a frame has passed.
        StandIn.Step(F);
        Assert.Contains("Vungle: advert displayed", StandIn.Log);
        Assert.False(scrptAdverts.HaveToDisplayAd(AdvertisingManager.AdvertControl.BY_TIME));
        // Backdates the stored time of the last advert by 121 s, one second past the 120-second
        // gap. The value is a file-time string in EncryptedPlayerPrefs, so the next query allows
        // an advert again.
        EncryptedPlayerPrefs.SetString("time_of_the_last_ad", System.DateTime.Now.AddSeconds(-121).ToFileTime().ToString());
        Assert.True(scrptAdverts.HaveToDisplayAd(AdvertisingManager.AdvertControl.BY_TIME));
    }

    [Theory]
    [InlineData(false, 5)] // coins 1 + 1 + 1 + (5 -> 2); nonos 1 + (3 -> 2) = 3
    [InlineData(true, 8)]  // BillzX2 doubles coins: 2 + 2 + 2 + (10 -> 2)
    public void GameManagerCountsPickupsAtMostTwoEachAndScoresThem(bool bBillzX2, int iCoins)
    {
        Host.Start(RuntimePlatform.Android);
        if (bBillzX2)
            LANROREX_StaticFunctions.GetDataManager().AddBoost(new AI_Boost { sId = "boost_billz_x2", boostType = eBoostType.BillzX2 });
        Application.LoadLevel("Level1");
        LANROREX_GameManager scrptGame = LANROREX_StaticFunctions.GetGameManager();
        // Waits at most 600 frames, ten seconds at 60 fps, for the game to reach Play.
        for (int i = 0; i < 600 && scrptGame.state != eGameState.Play; i++)
            StandIn.Step(F);
        StandIn.Run(3f); // 30 m on the two empty first blocks
        // After the player stops, state is still asserted to be Play below, so the bonuses are
        // added to a live game.
        scrptGame.StopPlayer();
        foreach ((eBonusType type, int iValue) in new[] { (eBonusType.Coins, 1), (eBonusType.Coins, 1), (eBonusType.Coins, 1),
            (eBonusType.Coins, 5), (eBonusType.Nonos, 1), (eBonusType.Nonos, 3) })
        {
            AI_Bonus scrptBonus = StandIn.Asset("Bonus").AddComponent<AI_Bonus>();
            scrptBonus.bonusType = type;
            scrptBonus.iBonusValue = iValue;
            scrptGame.AddBonus(scrptBonus);
        }
        StandIn.Step(F);
        GUI_HUD scrptHUD = Object.FindObjectOfType<GUI_HUD>();
        // The distance label allows a margin of about one either side of 15.
        int iDistance = Lead(scrptHUD.lblDistance.text);
        Assert.Equal(eGameState.Play, scrptGame.state);
        Assert.Equal(iCoins, Lead(scrptHUD.lblCoins.text));
        Assert.InRange(iDistance, 14, 16);
        // The score is read from the HUD. Without the boost, 5 coins, 3 nonos and 15 give 4.5 +
        // 3.3 + 1.425 = 9.225, floored to 9. With the boost, 8 coins give 7.2 + 3.3 + 1.425 =
        // 11.925, floored to 11.
        Assert.Equal(Mathf.FloorToInt(iCoins * 0.9f + 3 * 1.1f + iDistance * 0.95f / 10f), Lead(scrptHUD.lblScore.text));
        Assert.Empty(StandIn.Errors);
    }

    /// <summary>
    /// A 30 m block at depth fZ with three straight lanes. The lanes sit at local x -2, 0 and 2,
    /// and their control points run from z 0 to z 30.
    /// </summary>
    static void Block(float fZ)
    {
        AI_Block scrptBlock = Make<AI_Block>("Block");
        scrptBlock.transform.position = new Vector3(0, 0, fZ);
        scrptBlock.fLength = 30;
        scrptBlock.tscrptSplines = new BezierSplineComponent[3];
        for (int i = 0; i < 3; i++)
        {
            BezierSplineComponent scrptLane = Make<BezierSplineComponent>("Lane" + i);
            scrptLane.transform.parent = scrptBlock.transform;
            scrptLane.transform.localPosition = new Vector3((i - 1) * 2, 0, 0);
            scrptLane.tControlPoints = new[] { Vector3.zero, new Vector3(0, 0, 10), new Vector3(0, 0, 20), new Vector3(0, 0, 30) };
            scrptBlock.tscrptSplines[i] = scrptLane;
        }
        // The trigger spans x -3 to 3, y 0 to 2 and z 0 to 1, a thin gate at the front of the
        // block that the player crosses on entering it.
        BoxCollider scrptBox = scrptBlock.gameObject.AddComponent<BoxCollider>();
        scrptBox.center = new Vector3(0, 1, 0.5f);
        scrptBox.size = new Vector3(6, 2, 1);
        scrptBox.isTrigger = true;
    }

    /// <summary>Two blocks from the spawner and a player started on them, as AI_Player does.</summary>
    static AI_SplineFollower Track(float fSplineWidth)
    {
        AI_SplineFollower scrptFollower = null;
        StandIn.Build(() =>
        {
            // The tag is what ReInitPlayer("Spawner") is called with below.
            new GameObject("Spawner").tag = "Spawner";
            Make<LANROREX_InputManager>("Input");
            // Blocks at z 0 and z 30 lie back to back, making 60 m of track.
            Block(0);
            Block(30);
            scrptFollower = Make<AI_SplineFollower>("Player");
            scrptFollower.fSplineWidth = fSplineWidth;
            scrptFollower.fInitialSpeed = 10;
            scrptFollower.gameObject.AddComponent<AI_Player>();
            BoxCollider scrptBox = scrptFollower.gameObject.AddComponent<BoxCollider>();
            scrptBox.center = new Vector3(0, 1, 0);
            scrptBox.size = new Vector3(1, 2, 1);
        });
        AI_Player scrptPlayer = scrptFollower.GetComponent<AI_Player>();
        // Order matters: the player is set up, placed from the spawner, and only then started on a
        // spline.
        scrptPlayer.InitPlayer();
        scrptPlayer.ReInitPlayer("Spawner");
        scrptFollower.StartSpline(true);
        // One second at the initial 10 m/s places the player about 10 m into the first block.
        StandIn.Run(1f);
        return scrptFollower;
    }

    [Fact]
    public void SplineFollowerRunsItsLaneAndKeepsItIntoTheNextBlock()
    {
        StandIn.Reset();
        AI_SplineFollower scrptFollower = Track(5);
        Vector3 v = scrptFollower.transform.position;
        // The player starts on the middle lane, at x 0.
        Assert.Equal(0f, v.x, 3);
        Assert.InRange(v.z, 9.5f, 10.5f);
        Assert.Equal(scrptFollower.GetTotalDistance() * 2, v.z, 3); // at the metres run, not ahead of them
        // Left picks the lane at x -2, which is 2 m away and within the spline width of 5.
        Assert.NotNull(scrptFollower.SwitchSpline(eGesture.Left));
        StandIn.Run(3f);
        v = scrptFollower.transform.position;
        Assert.Equal(-2f, v.x, 3);
        // After four seconds in all, the player is near z 40, inside the second block and still on
        // the left lane.
        Assert.InRange(v.z, 39.5f, 41.5f);
        Assert.InRange(scrptFollower.GetTotalDistance(), 19.5f, 20.5f); // half the metres run
        // Two block gates have been crossed, at z 0 and z 30, so the speed is 10 + 2 × 0.04.
        Assert.Equal(10.08f, scrptFollower.fSpeed, 3); // +0.04 a block
        Assert.Empty(StandIn.Errors);
    }

    [Theory]
    [InlineData(eGesture.Up, 5f)]   // the block offers no other lane
    [InlineData(eGesture.Left, 3f)] // the next lane (2 m, squared 4) lies beyond the spline width
    public void SplineFollowerRefusesASwitchWithoutANearNeighbourLane(eGesture gesture, float fSplineWidth)
    {
        StandIn.Reset();
        AI_SplineFollower scrptFollower = Track(fSplineWidth);
        Assert.Null(scrptFollower.SwitchSpline(gesture));
        StandIn.Run(0.5f);
        // A refused switch leaves the player on the middle lane.
        Assert.Equal(0f, scrptFollower.transform.position.x, 3);
    }

    [Theory]
    [InlineData(-1, 6f, 4, 160f, 160f)]   // first run at 60 fps: climbs every level
    [InlineData(-1, 0f, 1, 130f, 130f)]   // first run at 30 fps: keeps the lowest
    [InlineData(-1, 2.6f, 2, 140f, 140f)] // 60 fps passes levels 1 and 2, then 30 fps fails 3: back one
    [InlineData(2, 0f, 2, 1000f, 140f)]   // saved level: replayed at once, camera untouched, fog as level 2
    public void BenchmarkClimbsWhileFpsAbove52OrReplaysTheSavedLevel(int iSaved, float fFastSeconds, int iLevel, float fFar, float fDistance)
    {
        StandIn.Reset();
        if (iSaved >= 0)
            PlayerPrefs.SetInt("iQuality", iSaved);
        LANROREX_Benchmark scrptBenchmark = null;
        Camera cam = null;
        StandIn.Build(() =>
        {
            scrptBenchmark = Make<LANROREX_Benchmark>("Benchmark");
            scrptBenchmark.fUpdateInterval = 0.5f;
            scrptBenchmark.fRestInterval = 0.25f;
            // One cull distance for each of the 32 layers.
            scrptBenchmark.tLayersCullDistancesLow = new float[32];
            scrptBenchmark.bSetFogDistance = true;
            cam = Make<Camera>("Camera");
        });
        int iCalls = 0;
        // A true result adds 1 and a false one adds 100, so a total of 1 means exactly one
        // callback, and it reported true.
        scrptBenchmark.StartBenchmark(b => iCalls += b ? 1 : 100, cam);
        // The benchmark runs for fFastSeconds at 60 fps, then for the rest of six seconds at 30
        // fps.
        StandIn.Run(fFastSeconds, 1f / 60f);
        StandIn.Run(6f - fFastSeconds, 1f / 30f);
        Assert.Equal(1, iCalls);
        Assert.Equal(iLevel, PlayerPrefs.GetInt("iQuality", -1));
        Assert.Equal(fFar, cam.far);
        // Fog ends 5 m short of the expected distance for the level.
        Assert.Equal(fDistance - 5, RenderSettings.fogEndDistance);
    }

    static TWEAK_Sound Sounds()
    {
        TWEAK_Sound scrptSound = null;
        StandIn.Build(() =>
        {
            GameObject go = new GameObject("Managers");
            // Three clips with lengths of 0.2 s, 1 s and 90 s.
            go.AddComponent<LANROREX_Sound>().acSounds = new[] { new AudioClip("_default", 0.2f), new AudioClip("coin", 1f), new AudioClip("music", 90f) };
            scrptSound = go.AddComponent<TWEAK_Sound>();
            scrptSound.sMusicName = "music";
        });
        StandIn.Step(F);
        // The coin plays at volume 0.3. In the music test it is the second AudioSource, and the
        // music is the first.
        scrptSound.PlaySound("coin", 0.3f);
        return scrptSound;
    }

    [Theory]
    [InlineData(0f, true)]  // frozen game: the paused sound is kept
    [InlineData(1f, false)] // running game: a paused source looks finished and is dropped
    public void PausedSoundResumesWhereItStoppedUnlessDroppedAsFinished(float fTimeScale, bool bResumed)
    {
        StandIn.Reset();
        TWEAK_Sound scrptTweak = Sounds();
        LANROREX_Sound scrptSound = scrptTweak.GetComponent<LANROREX_Sound>();
        AudioSource asCoin = scrptTweak.GetComponents<AudioSource>()[1];
        // Pausing 0.4 s into the 1 s coin clip.
        StandIn.Run(0.4f);
        scrptSound.PauseAllSound();
        Time.timeScale = fTimeScale;
        StandIn.Run(1f);
        // Time scale is restored before unpausing, so only the paused second ran at the tested
        // scale.
        Time.timeScale = 1;
        scrptSound.UnpauseAllSound();
        Assert.Equal(bResumed, asCoin.isPlaying);
        // A resumed source continues from 0.4 s, while a dropped one reads 0.
        Assert.Equal(bResumed ? 0.4f : 0f, asCoin.time, 3);
    }

    [Fact]
    public void MusicSettingMutesAndRestoresOnlyTheMusic()
    {
        StandIn.Reset();
        TWEAK_Sound scrptTweak = Sounds();
        LANROREX_Sound scrptSound = scrptTweak.GetComponent<LANROREX_Sound>();
        AudioSource[] tSources = scrptTweak.GetComponents<AudioSource>();
        PlayerPrefs.SetInt("CfgMusic", 0);
        scrptSound.MuteMusicChanged();
        // Muting sets only the music source to 0; the coin keeps its 0.3.
        Assert.Equal(new[] { 0f, 0.3f }, tSources.Select(a => a.volume));
        PlayerPrefs.SetInt("CfgMusic", 1);
        scrptSound.MuteMusicChanged();
        // Music comes back at 0.5 and the coin stays at 0.3.
        Assert.Equal(new[] { 0.5f, 0.3f }, tSources.Select(a => a.volume));
    }
}
