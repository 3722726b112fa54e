// The host's part that Unity plays on a device: starts the game-server stand-in, registers the scenes,
// runs frames in real time and turns typed commands into input. Used by Program and by the tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Static driver that Program and the tests share. Start must run before Frame, Execute or any
/// other helper, because it creates swClock and loads the first scene. The server and sWebUserId
/// survive later Start calls, while the engine side is rebuilt each time.
/// </summary>
public static class Host
{
    /// <summary>
    /// Created by the first Start and kept for the rest of the process; Program stops it when its
    /// loop ends.
    /// </summary>
    public static GameServerStandIn scrptServer;
    /// <summary>
    /// Id that AddUser returned for the first account; OnExternalCall puts it in the page's sign-in
    /// message.
    /// </summary>
    public static string sWebUserId;
    /// <summary>
    /// Measures real time between frames; Frame restarts it on each call, so the next delta covers
    /// only the gap since the previous frame.
    /// </summary>
    static Stopwatch swClock;
    /// <summary>
    /// Index of the first StandIn.Log entry that NewLog has not returned yet.
    /// </summary>
    static int iLogShown;

    /// <summary>Starts the server once per process, then a fresh engine on the given platform at "MainMenu".</summary>
    public static void Start(RuntimePlatform _platform)
    {
        // The null check keeps the server, its users and its runs from being created again when
        // Start runs a second time, for example in a later test; only the engine part below is
        // rebuilt.
        if (scrptServer == null)
        {
            scrptServer = new GameServerStandIn();
            scrptServer.Start();
            scrptServer.UseAsProxy();
            // Only this first user's id is kept: it is the account the web page signs in.
            sWebUserId = scrptServer.AddUser("demo", "demo1234", "demo@example.com");
            scrptServer.AddUser("rex", "rex12345", "rex@example.com");
            scrptServer.AddUser("lassie", "lassie123", "lassie@example.com");
            scrptServer.AddRun("demo", 150, 900, 40);
            scrptServer.AddRun("rex", 420, 2600, 95);
            scrptServer.AddRun("lassie", 310, 1800, 70);
        }
        // The engine is reset first, then given the platform, the external-call handler and the
        // scenes, and MainMenu is loaded last, once the scenes are registered.
        StandIn.Reset();
        StandIn.SetPlatform(_platform);
        StandIn.evtExternalCall += OnExternalCall;
        Scenes.Register();
        // Resetting to 0 makes NewLog read StandIn.Log again from its first entry.
        iLogShown = 0;
        swClock = Stopwatch.StartNew();
        Application.LoadLevel("MainMenu");
    }

    /// <summary>The web page: once the player says it has loaded, the page signs its user in.</summary>
    static void OnExternalCall(string _sFunction, object[] _tArgs)
    {
        // Every other external call is ignored.
        if (_sFunction != "UnityFinishLoading")
            return;
        LANROREX_NetworkManager scrptNetwork = UnityEngine.Object.FindObjectOfType(typeof(LANROREX_NetworkManager)) as LANROREX_NetworkManager;
        // The page's message is JSON with an empty "p" and "i" set to the web user id, for example
        // {"p":"","i":"42"} when AddUser returned "42".
        scrptNetwork.gameObject.SendMessage("jsSignIn", "{\"p\":\"\",\"i\":\"" + sWebUserId + "\"}");
    }

    /// <summary>One frame of the real time passed since the last one (at most 0.1 s).</summary>
    public static void Frame()
    {
        // The 15 ms sleep keeps the loop from spinning, so each frame spans at least about 15 ms
        // of real time.
        Thread.Sleep(15);
        // The delta is the real seconds since the last restart, capped at 0.1. If the user takes 2
        // s to type a line, the next step is 0.1 s, not 2 s.
        float fDt = Math.Min((float)swClock.Elapsed.TotalSeconds, 0.1f);
        swClock.Restart();
        StandIn.Step(fDt);
    }

    /// <summary>
    /// Runs frames until _fSeconds of real time have passed; zero or a negative value runs no
    /// frame.
    /// </summary>
    public static void Wait(float _fSeconds)
    {
        Stopwatch swWait = Stopwatch.StartNew();
        while (swWait.Elapsed.TotalSeconds < _fSeconds)
            Frame();
    }

    /// <summary>Runs frames until the condition holds, for at most _fSeconds; returns the condition.</summary>
    public static bool WaitFor(Func<bool> _fctCondition, float _fSeconds = 10f)
    {
        Stopwatch swWait = Stopwatch.StartNew();
        // The condition is tested before each frame, so a condition that already holds costs no
        // frame; the timeout counts real time, not game time.
        while (!_fctCondition() && swWait.Elapsed.TotalSeconds < _fSeconds)
            Frame();
        // The condition is evaluated once more after the loop, so false means it still fails after
        // the timeout.
        return _fctCondition();
    }

    public static string Execute(string _sLine)
    {
        // The line is split into at most three words so the third keeps its spaces: "type Name
        // John Smith" gives ["type", "Name", "John Smith"]. An empty line returns "", which
        // Program does not print.
        string[] tWords = _sLine.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (tWords.Length == 0)
            return "";
        string sArg = tWords.Length > 1 ? tWords[1] : "";
        // Only the command word is lowered; the arguments are passed on as typed.
        switch (tWords[0].ToLowerInvariant())
        {
            // The invariant culture makes "0.5" mean half a second in every locale.
            case "wait": Wait(float.Parse(sArg, System.Globalization.CultureInfo.InvariantCulture)); break;
            // On failure, press and type return a message naming the argument instead of the log,
            // and the unread entries wait for the next call.
            case "press": return Press(sArg) ? NewLog() : "no active button " + sArg;
            case "type": return Type(sArg, tWords.Length > 2 ? tWords[2] : "") ? NewLog() : "no active field " + sArg;
            case "key": Key(sArg); break;
            // The value is the third word, as in "axis Horizontal -1".
            case "axis": StandIn.SetAxis(sArg, float.Parse(tWords[2], System.Globalization.CultureInfo.InvariantCulture)); break;
            case "swipe": Swipe(sArg); break;
            // One frame runs right after the pause or resume call, so the game reacts to it before
            // the command returns.
            case "pause": StandIn.ApplicationPause(true); Frame(); break;
            case "resume": StandIn.ApplicationPause(false); Frame(); break;
            case "show": return Show();
            // Any other word, "help" included, returns the usage text. Program handles "quit"
            // before calling Execute.
            default: return "commands: wait S | press BUTTON | type FIELD TEXT | key escape|left|right|up|down | axis NAME V | swipe left|right|up|down | pause | resume | show | quit";
        }
        // Commands that reach this line report the log entries added since the last report.
        return NewLog();
    }

    /// <summary>
    /// Returns each entry added since the last call as a line prefixed "log: " and advances
    /// iLogShown, so an entry is reported only once; "" when nothing is new.
    /// </summary>
    static string NewLog()
    {
        StringBuilder sb = new StringBuilder();
        for (; iLogShown < StandIn.Log.Count; iLogShown++)
            sb.AppendLine("log: " + StandIn.Log[iLogShown]);
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Objects of type T as FindObjectsOfType returns them; Press, Type and Show search these.
    /// </summary>
    static IEnumerable<T> Active<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>();
    }

    /// <summary>Clicks the active button of that name (its collider enabled), as a finger would.</summary>
    public static bool Press(string _sName)
    {
        // Takes the first button whose name matches and whose collider is absent or enabled; a
        // button whose collider is disabled counts as not clickable.
        UIButtonMessage scrptButton = Active<UIButtonMessage>().FirstOrDefault(b => Named(b.gameObject, _sName) && (b.collider == null || b.collider.enabled));
        if (scrptButton == null)
            return false;
        // OnPress(true) is sent with DontRequireReceiver, so objects without that handler do not
        // raise an error. OnClick then fires the button's message, and one frame lets its effects
        // run.
        scrptButton.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        scrptButton.OnClick();
        Frame();
        return true;
    }

    static bool Named(GameObject _go, string _sName)
    {
        // "(Clone)" is removed from the name, case is ignored, and the "Btn" prefix is optional:
        // "play" matches "BtnPlay(Clone)".
        string sName = _go.name.Replace("(Clone)", "");
        return string.Equals(sName, _sName, StringComparison.OrdinalIgnoreCase) || string.Equals(sName, "Btn" + _sName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Types into an active input field, or picks an item of an active popup list (case aside).</summary>
    public static bool Type(string _sName, string _sText)
    {
        // Input fields are searched first, so a field wins over a popup list of the same name.
        UIInput scrptInput = Active<UIInput>().FirstOrDefault(i => Named(i.gameObject, _sName));
        if (scrptInput != null)
        {
            // The text is set without running a frame.
            scrptInput.text = _sText;
            return true;
        }
        UIPopupList scrptPopUp = Active<UIPopupList>().FirstOrDefault(p => Named(p.gameObject, _sName));
        // The item is matched without regard to case, and the list's own spelling is stored. With
        // no matching popup or item, sItem stays null and Type returns false.
        string sItem = scrptPopUp == null ? null : scrptPopUp.items.FirstOrDefault(i => string.Equals(i, _sText, StringComparison.OrdinalIgnoreCase));
        if (sItem == null)
            return false;
        scrptPopUp.selection = sItem;
        Frame();
        return true;
    }

    /// <summary>Escape is a key press; arrows move the keyboard axes for a few frames, as a tap would.</summary>
    public static void Key(string _sKey)
    {
        // Key names are not case-sensitive, and "back" acts like escape; any other name does
        // nothing.
        switch (_sKey.ToLowerInvariant())
        {
            case "escape": case "back": StandIn.PressKey(KeyCode.Escape); Frame(); return;
            case "left": Tap("Horizontal", -1); return;
            case "right": Tap("Horizontal", 1); return;
            case "up": Tap("Vertical", 1); return;
            case "down": Tap("Vertical", -1); return;
        }
    }

    static void Tap(string _sAxis, float _fValue)
    {
        // The axis holds the value for two frames and is then released with a third frame, so the
        // game sees a short press rather than a held key.
        StandIn.SetAxis(_sAxis, _fValue);
        Frame();
        Frame();
        StandIn.SetAxis(_sAxis, 0);
        Frame();
    }

    /// <summary>A finger touches the middle of the screen, then moves 120 pixels, then lifts.</summary>
    public static void Swipe(string _sDirection)
    {
        // The start point uses integer division: on an 800×600 screen it is (400, 300).
        Vector2 vStart = new Vector2(Screen.width / 2, Screen.height / 2);
        // An unknown direction keeps a zero delta, so the touch moves in place.
        Vector2 vDelta = Vector2.zero;
        switch (_sDirection.ToLowerInvariant())
        {
            case "left": vDelta = new Vector2(-120, 0); break;
            case "right": vDelta = new Vector2(120, 0); break;
            case "up": vDelta = new Vector2(0, 120); break;
            case "down": vDelta = new Vector2(0, -120); break;
        }
        StandIn.SetTouches(new Touch(0, vStart, Vector2.zero, TouchPhase.Began));
        Frame();
        // The whole 120-pixel move is reported in a single Moved touch whose delta equals the
        // offset, followed by two frames.
        StandIn.SetTouches(new Touch(0, vStart + vDelta, vDelta, TouchPhase.Moved));
        Frame();
        Frame();
    }

    static bool InScreen(Transform _trsf)
    {
        // True when the transform or any ancestor has a GUI_Base; reaching past the root (null)
        // ends the recursion with false.
        return _trsf != null && (_trsf.GetComponent<GUI_Base>() != null || InScreen(_trsf.parent));
    }

    /// <summary>The scene, the game state and every active screen with its labels and buttons.</summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("scene: " + Application.loadedLevelName);
        LANROREX_GameManager scrptGame = UnityEngine.Object.FindObjectOfType(typeof(LANROREX_GameManager)) as LANROREX_GameManager;
        // The state line appears only when a game manager exists, which is the case in Level1.
        if (scrptGame != null)
            sb.AppendLine("state: " + scrptGame.state + "  timeScale: " + Time.timeScale);
        foreach (GUI_Base scrptScreen in Active<GUI_Base>())
        {
            sb.AppendLine("screen " + scrptScreen.GetType().Name + ":");
            foreach (UILabel scrptLabel in scrptScreen.GetComponentsInChildren<UILabel>())
                if (!string.IsNullOrEmpty(scrptLabel.text))
                    sb.AppendLine("  " + scrptLabel.name + ": " + scrptLabel.text.Replace("\n", " | "));
            foreach (UIInput scrptInput in scrptScreen.GetComponentsInChildren<UIInput>())
                sb.AppendLine("  [" + scrptInput.name + "] " + scrptInput.text);
            foreach (UIPopupList scrptPopUp in scrptScreen.GetComponentsInChildren<UIPopupList>())
                sb.AppendLine("  [" + scrptPopUp.name + "] " + scrptPopUp.selection + " (" + string.Join("|", scrptPopUp.items) + ")");
            // Buttons are listed under the same rule Press uses: no collider, or an enabled one.
            string sButtons = string.Join(" ", scrptScreen.GetComponentsInChildren<UIButtonMessage>().Where(b => b.collider == null || b.collider.enabled).Select(b => b.name));
            if (sButtons.Length > 0)
                sb.AppendLine("  buttons: " + sButtons);
        }
        foreach (UILabel scrptLabel in Active<UILabel>())
            if (!InScreen(scrptLabel.transform) && !string.IsNullOrEmpty(scrptLabel.text))
                sb.AppendLine(scrptLabel.name + ": " + scrptLabel.text);
        // Show also consumes the unread log, so the next command reports only newer entries.
        sb.Append(NewLog());
        return sb.ToString().TrimEnd();
    }
}
