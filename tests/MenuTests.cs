using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The menus, driven through the example host as a player would, in real time.</summary>
public class MenuTests
{
    /// <summary>
    /// FindObjectOfType with "as T" gives null when none is live, so tests can assert that a screen
    /// is absent.
    /// </summary>
    internal static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
    /// <summary>
    /// First throws if no label has that name, so a wrong name fails at once.
    /// </summary>
    static string Label<T>(string _sName) where T : GUI_Base => Find<T>().GetComponentsInChildren<UILabel>().First(l => l.name == _sName).text;

    /// <summary>The screen is up and done sliding in.</summary>
    static bool On<T>() where T : GUI_Base => Find<T>() != null && Find<T>().transform.localPosition == Vector3.zero && Find<GUI_Waiter>() == null;

    static void Go<T>(string _sButton) where T : GUI_Base
    {
        // Press returns false when no button has that name; the message then lists what is on
        // screen.
        Assert.True(Host.Press(_sButton), "no button " + _sButton + "\n" + Host.Show());
        Assert.True(Host.WaitFor(On<T>, 5), typeof(T).Name + " not shown\n" + Host.Show());
    }

    static void WaitLabel<T>(string _sName, string _sText) where T : GUI_Base
    {
        // The null check comes first, so Label is not called on a screen that is not up yet.
        Assert.True(Host.WaitFor(() => Find<T>() != null && Label<T>(_sName) == _sText, 5), _sName + " is not " + _sText + "\n" + Host.Show());
    }

    /// <summary>
    /// A prefix match, so lines whose tail varies, such as a post's text, still count.
    /// </summary>
    static bool Logged(string _sLine) => StandIn.Log.Any(l => l.StartsWith(_sLine));

    /// <summary>Starts on Android at the login screen.</summary>
    static void Start()
    {
        Host.Start(RuntimePlatform.Android);
        Assert.True(Host.WaitFor(On<GUI_Login>, 5), Host.Show());
    }

    /// <summary>A fresh account (150 billz), its run if given; the server lives for the whole test process.</summary>
    internal static string NewUser(int _iScore = -1, int _iDistance = 0, int _iBillz = 0)
    {
        // Eight hex characters of a new Guid keep the name apart from users that earlier tests
        // added to the same server.
        string sName = "dog" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Host.scrptServer.AddUser(sName, "bark1234", sName + "@example.com");
        // The default -1 adds no run; any score from 0 up adds one with the given distance and
        // billz.
        if (_iScore >= 0)
            Host.scrptServer.AddRun(sName, _iScore, _iDistance, _iBillz);
        return sName;
    }

    static void SignIn(string _sName, string _sPassword = "bark1234")
    {
        Host.Type("inputLogin", _sName);
        Host.Type("inputPassword", _sPassword);
        Go<GUI_Home>("SignIn");
    }

    [Fact]
    public void StartShowsLoginOnAndroidAndHomeOnDesktop()
    {
        Start();
        Assert.Null(Find<GUI_Home>());
        Assert.Empty(StandIn.Errors);
        // Restarting on a desktop platform must go to home with no login screen.
        Host.Start(RuntimePlatform.WindowsPlayer);
        Assert.True(Host.WaitFor(On<GUI_Home>, 5), Host.Show());
        Assert.Null(Find<GUI_Login>());
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void SignInAfterAWrongPassword()
    {
        Start();
        Host.Type("inputLogin", "demo");
        Host.Type("inputPassword", "wrong");
        Host.Press("SignIn");
        // The wrong password leaves the login screen up with its error, and the right one then
        // signs in.
        WaitLabel<GUI_Login>("lblError", "Wrong login or password");
        SignIn("demo", "demo1234");
        Assert.Equal("demo", LANROREX_StaticFunctions.GetNetworkManager().GetUserPseudo());
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void SignUp()
    {
        Start();
        Go<GUI_Inscription>("Register");
        Host.Type("inputMail", "pup@example.com");
        Host.Type("inputLogin", "demo");
        Host.Type("inputPassword", "woof1234");
        Host.Type("inputPassword2", "woof1234");
        Host.Press("Register");
        // "demo" already exists, so the server refuses it; only the login is retyped below, the
        // other fields keep their values.
        WaitLabel<GUI_Inscription>("lblError", "Name already taken");
        string sName = "pup" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Host.Type("inputLogin", sName);
        // A successful sign-up goes back to the login screen, where the new account can sign in.
        Go<GUI_Login>("Register");
        SignIn(sName, "woof1234");
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void SkipSignInPlaysOfflineWithLocalData()
    {
        Start();
        PlayerPrefs.SetInt("iLocalNonos", 7);   // saved by an earlier offline session
        PlayerPrefs.SetInt("iLocalBillz", 120);
        Go<GUI_Home>("Skip");
        Assert.True(LANROREX_StaticFunctions.GetNetworkManager().GetOffLineMode());
        // The home and shop labels show the stored local nonos and billz, with the game in offline
        // mode.
        Assert.Equal("7", Label<GUI_Home>("lblNonosAmount"));
        Go<GUI_Nonos>("Nonos");
        Assert.Equal("120", Label<GUI_Nonos>("lblBillz"));
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void Navigation()
    {
        Start();
        Go<GUI_Home>("Skip");
        Go<GUI_Home2>("NextPage");
        // The full-version button opens a URL instead of changing screen.
        Host.Press("PlayFullGame");
        Assert.True(Logged("OpenURL: http://www.game-site.example/full-version"));
        Go<GUI_Options>("Options");
        Go<GUI_Home2>("Back");
        Go<GUI_Achievements>("Achievements");
        // Escape leaves achievements for the same page that Back leads to from other screens.
        Host.Key("escape");
        Assert.True(Host.WaitFor(On<GUI_Home2>, 5));
        Go<GUI_HighScore>("HighScore");
        Go<GUI_Home2>("Back");
        Go<GUI_Nonos>("Nonos");
        Go<GUI_Home2>("Back");
        Go<GUI_Billz>("Billz");
        Go<GUI_Home2>("Back");
        Go<GUI_Home>("Back");
        // Back on home asks before quitting; escape dismisses the question, and Right confirms it,
        // which logs Quit.
        Go<GUI_Confirmation>("Back");
        Assert.Equal("Do you want to quit the game?", Label<GUI_Confirmation>("lblText"));
        Host.Key("escape");
        Assert.True(Host.WaitFor(() => Find<GUI_Confirmation>() == null && On<GUI_Home>(), 5), Host.Show());
        Go<GUI_Confirmation>("Back");
        Host.Press("Right");
        Assert.Contains("Quit", StandIn.Log);
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void OptionsSoundAndMusic()
    {
        Start();
        Go<GUI_Home>("Skip");
        Go<GUI_Home2>("NextPage");
        Go<GUI_Options>("Options");
        Assert.Equal("ON", Label<GUI_Options>("lblSound"));
        Host.Press("Sound");
        Host.Press("Music");
        Assert.Equal("OFF", Label<GUI_Options>("lblSound"));
        Assert.Equal("OFF", Label<GUI_Options>("lblMusic"));
        // The looping source is the music, muted at 0 and back at 0.5 once music is on again.
        Assert.Equal(0f, Find<TWEAK_Sound>().GetComponents<AudioSource>().First(a => a.loop).volume);
        Host.Press("Back");   // the slide's menu sound plays muted
        Assert.Contains(Find<TWEAK_Sound>().GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "hud_switch" && a.volume == 0f);
        Assert.True(Host.WaitFor(On<GUI_Home2>, 5));
        Go<GUI_Options>("Options");
        Host.Press("Music");
        Assert.Equal("ON", Label<GUI_Options>("lblMusic"));
        Assert.Equal(0.5f, Find<TWEAK_Sound>().GetComponents<AudioSource>().First(a => a.loop).volume);
        // Sound was left off, so the stored CfgSound stays 0.
        Assert.Equal(0, PlayerPrefs.GetInt("CfgSound", 1));
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void AchievementsList()
    {
        Start();
        SignIn(NewUser(100, 600, 10));
        Go<GUI_Home2>("NextPage");
        Go<GUI_Achievements>("Achievements");
        // NewUser(100, 600, 10): 600 m passes the 500 m goal, but 10 billz fall short of 50, so
        // Billz hunter stays open.
        Assert.Equal("[x] First run - Finish a run\n[x] Long walk - Run 500 m in one run\n[ ] Billz hunter - Pick up 50 billz in one run",
            Label<GUI_Achievements>("lblList"));
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void LeaderboardsByScoreDistanceAndBillz()
    {
        Start();
        string sName = NewUser(5, 7, 3);
        SignIn(sName);
        Go<GUI_Home2>("NextPage");
        Go<GUI_HighScore>("HighScore");
        // Each board must list this user with the run NewUser(5, 7, 3) recorded; score is shown
        // first, and the others are chosen through the pop-up.
        foreach (string[] tBoard in new[] { new[] { "score", "5 pts" }, new[] { "distance", "7 m" }, new[] { "billz", "3 billz" } })
        {
            if (tBoard[0] != "score")
                Assert.True(Host.Type("scrptPopUp", tBoard[0]));
            Assert.True(Host.WaitFor(() => UnityEngine.Object.FindObjectsOfType(typeof(GUI_HighScoreWindow)).Cast<GUI_HighScoreWindow>()
                .Any(w => w.lblName.text == sName && w.lblScore.text == tBoard[1]), 5), tBoard[0] + "\n" + Host.Show());
        }
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void BillzShop()
    {
        Start();
        SignIn("demo", "demo1234");
        Go<GUI_Billz>("Billz");
        Assert.Equal("0.99 €", Label<GUI_Billz>("lblPrices0"));
        Assert.Equal("3500", Label<GUI_Billz>("lblBillzAmount2"));
        Host.Press("BuyPack0");
        WaitLabel<GUI_Billz>("lblError", "The purchase failed.");
        Host.Press("RecoverBillz");
        WaitLabel<GUI_Billz>("lblError", "No pending purchase to recover.");
        Go<GUI_Home>("Back");
        Assert.Empty(StandIn.Errors);
    }

    /// <summary>Only this test's own call makes the billing stand-in pay: the server checks the order, then it is consumed.</summary>
    [Fact]
    public void PaidPurchase_IsConfirmedByTheServer_ThenCreditsItsBillz()
    {
        Start();
        SignIn(NewUser());
        Go<GUI_Billz>("Billz");
        GoogleIAB.SetPaidForTests(true);
        try
        {
            Host.Press("BuyPack0");
            WaitLabel<GUI_Billz>("lblError", "Purchase successful!");
            // 650 is the new account's 150 plus the 500 billz of pack 0.
            Assert.True(Host.WaitFor(() => LANROREX_StaticFunctions.GetDataManager().GetNbBillz() == 650, 5));
            // The paid order was consumed, so nothing is left to recover.
            Host.Press("RecoverBillz");
            WaitLabel<GUI_Billz>("lblError", "No pending purchase to recover.");
        }
        finally
        {
            // Reset in finally so a failed assertion cannot leave later tests paid.
            GoogleIAB.SetPaidForTests(false);
        }
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void FailedFacebookLoginOrCancelledPost_GivesNoReward()
    {
        Start();
        SignIn(NewUser());
        FacebookAndroid.logout();   // a session kept from an earlier test would skip the login
        // A failed login and a cancelled post are each tried once; neither may post or credit
        // billz.
        FacebookAndroid.SetLoginFailsForTests(true);
        Host.Press("Share");
        FacebookAndroid.SetLoginFailsForTests(false);
        FacebookAndroid.SetDialogCancelsForTests(true);
        Host.Press("Share");
        FacebookAndroid.SetDialogCancelsForTests(false);
        Host.Wait(0.5f);
        Assert.DoesNotContain(StandIn.Log, l => l.StartsWith("Facebook: stream.publish posted"));
        // Still the new account's 150 billz, so no reward was given.
        Assert.Equal(150, LANROREX_StaticFunctions.GetDataManager().GetNbBillz());
        Assert.True(On<GUI_Home>());
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void BoostShop()
    {
        Start();
        SignIn(NewUser());
        Go<GUI_Nonos>("Nonos");
        Assert.Equal("150", Label<GUI_Nonos>("lblBillz"));
        Host.Press("BuyBoostBillz");
        WaitLabel<GUI_Nonos>("lblBoosts", "Billz x2 100 bought\nNonos x2 100 not bought");
        // 150 less the boost's 100 leaves 50, too few for the Nonos x2 boost, which leads to the
        // confirmation below.
        Assert.Equal("50", Label<GUI_Nonos>("lblBillz"));
        Go<GUI_Confirmation>("BuyBoostNonos");
        Assert.Equal("Not enough billz. Do you want to buy some?", Label<GUI_Confirmation>("lblText"));
        // Left declines the offer to buy billz and goes back to the boost shop.
        Go<GUI_Nonos>("Left");
        Host.Press("RefundBoostBillz");
        // Refunding the Billz x2 boost returns its 100, back to 150.
        WaitLabel<GUI_Nonos>("lblBillz", "150");
        Assert.Equal("Billz x2 100 not bought\nNonos x2 100 not bought", Label<GUI_Nonos>("lblBoosts"));
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void ShareFromHomeAndLeaderboardsWithReward()
    {
        Start();
        SignIn(NewUser(12));
        Host.Press("Share");
        Assert.True(Logged("Facebook: stream.publish posted: Come and run with me and my dog!"));
        Assert.True(Host.WaitFor(On<GUI_Home>, 5));
        Go<GUI_Home2>("NextPage");
        Go<GUI_Nonos>("Nonos");
        // 200 is the starting 150 plus 50 for sharing.
        Assert.Equal("200", Label<GUI_Nonos>("lblBillz"));
        Go<GUI_Home2>("Back");
        Go<GUI_HighScore>("HighScore");
        Assert.True(Host.WaitFor(() => Find<GUI_HighScoreWindow>() != null, 5));
        Host.Press("Share");
        // The leaderboard share includes the user's rank and the 12 points of the run added by
        // NewUser(12).
        Assert.Contains(StandIn.Log, l => l.StartsWith("Facebook: stream.publish posted: I am ranked ") && l.Contains(" in the leaderboard with 12 pts."));
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void RateMePrompt()
    {
        Host.Start(RuntimePlatform.Android);
        PlayerPrefs.SetInt("iRateMeLaunches", 2);   // this is the third launch
        Assert.True(Host.WaitFor(On<GUI_RateMe>, 5), Host.Show());
        // SignIn cannot be pressed while the prompt is up.
        Assert.False(Host.Press("SignIn"));
        Host.Press("Yes");
        Assert.True(Logged("OpenURL: market://details?id=com.example.runner"));
        Assert.Null(Find<GUI_RateMe>());
        // Answering yes stores bRated as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("bRated"));
        Go<GUI_Home>("Skip");
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void WebVersion()
    {
        Host.Start(RuntimePlatform.WindowsWebPlayer);
        Assert.True(Host.WaitFor(On<GUI_Home>, 5), Host.Show());
        // The web player tells the page it finished loading and signs in as demo without a login
        // screen.
        Assert.Contains("ExternalCall: UnityFinishLoading()", StandIn.Log);
        Assert.Equal("demo", LANROREX_StaticFunctions.GetNetworkManager().GetUserPseudo());
        Go<GUI_Billz>("Billz");
        Host.Press("BuyPack1");
        // Buying a pack on the web opens the shop page through the browser instead of in-app
        // billing.
        Assert.Contains("ExternalEval: window.open('http://www.game-shop.example/?pa=2')", StandIn.Log);
        int iBillz = LANROREX_StaticFunctions.GetDataManager().GetNbBillz();
        Host.scrptServer.AddRun("demo", 0, 0, 25);   // billz won elsewhere while the page was hidden
        Host.Execute("pause");
        Host.Execute("resume");
        // After pause and resume the billz count must include the 25 added on the server
        // meanwhile, with the shop still up.
        Assert.True(Host.WaitFor(() => LANROREX_StaticFunctions.GetDataManager().GetNbBillz() == iBillz + 25 && On<GUI_Billz>(), 5), Host.Show());
        Assert.Empty(StandIn.Errors);
    }
}
