/*
 * Runs the end-of-run results screen. SetValues fills the labels, parks the three result buttons
 * at their start positions and puts the screen into waiting. The wait ends when
 * DataReceivedFromServer or ForceIsReady is called; either one replays the slide-in tweens and
 * staggers the button sounds. Achievements in a successful reply are recorded with the data
 * manager and then shown one at a time: each time the achievement window finishes its tween,
 * OnAchievementShown asks for the next pending one until none is left. Button clicks only raise
 * events for a listener, and Escape acts as back-to-menu unless buttons are blocked.
 */
using LitJson;
using UnityEngine;

public class GUI_End : GUI_Base
{
    /// <summary>
    /// Each button event is raised with this screen as its argument, and only when something is
    /// subscribed.
    /// </summary>
    public event ButtonHandler evtBtnBillzCliked;
    public event ButtonHandler evtBtnRestartCliked;
    public event ButtonHandler evtBtnMarketCliked;
    public event ButtonHandler evtBtnGoBackToMenuCliked;
    public event ButtonHandler evtBtnOptionsCliked;
    public event ButtonHandler evtBtnHighScoreCliked;
    public event ButtonHandler evtBtnConnectCliked;
    public event ButtonHandler evtConnexionError;
    public event ButtonHandler evtBtnNonosClicked;

    public UILabel lblNonosAmount;
    public UITweener tweenScoreLbl;
    /// <summary>
    /// Distance from the last SetValues call, kept for the share text.
    /// </summary>
    int iDistance;

    public UILabel lblTotalScore;
    public UILabel lblDistance;
    public UILabel lblCoins;

    public TweenPosition tweenBtnScore;
    public TweenPosition tweenBtnDistance;
    public TweenPosition tweenBtnCoins;

    public UIButtonSound scrptBtnSoundScore;
    public UIButtonSound scrptBtnSoundDistance;
    public UIButtonSound scrptBtnSoundCoins;

    public Transform trsfScore;
    public Transform trsfDistance;
    public Transform trsfCoins;

    public UILabel lblRankScore;
    public UILabel lblRankDistance;
    public UILabel lblRankCoins;

    public GUI_AchievementWindow scrptAchivementWindow;

    /// <summary>
    /// Both managers are fetched in GuiShown, so the handlers that use them expect the screen to
    /// have been shown first.
    /// </summary>
    LANROREX_DataManager scrptDataManager;
    LANROREX_ShareManager scrptShare;

    /// <summary>
    /// Managers are fetched on every show; the achievement-window handler is removed before it is
    /// added, so a screen shown again listens once.
    /// </summary>
    protected override void GuiShown()
    {
        base.GuiShown();

        scrptDataManager = LANROREX_StaticFunctions.GetDataManager();
        scrptShare       = LANROREX_StaticFunctions.GetShareManager();

        scrptAchivementWindow.evtTweenFinished -= OnAchievementShown;
        scrptAchivementWindow.evtTweenFinished += OnAchievementShown;
    }

    /// <summary>
    /// Passes straight to Wait, so outside code can set or clear the waiting state.
    /// </summary>
    public void EndWait(bool _b)
    {
        Wait(_b);
    }

    /// <summary>
    /// On success it reads achievements and data.pos_distance, pos_score and pos_billz; otherwise
    /// it reads error.type. In both cases the wait is cleared first.
    /// </summary>
    public void DataReceivedFromServer(JsonData _data)
    {
        if (_data["status"].ToString() == "success")
        {
            Wait(false);

            ParseAchievements(_data["achievements"]);

            // Reset followed by enabling restarts each tween from its start, so the buttons slide
            // in again even if the tweens already ran.
            tweenBtnCoins.Reset();
            tweenBtnDistance.Reset();
            tweenBtnScore.Reset();

            tweenBtnCoins.enabled      = true;
            tweenBtnDistance.enabled   = true;
            tweenBtnScore.enabled      = true;

            lblRankDistance.text = _data["data"]["pos_distance"].ToString();
            lblRankScore.text    = _data["data"]["pos_score"].ToString();
            lblRankCoins.text    = _data["data"]["pos_billz"].ToString();

            // Sounds are 0.25 s apart, in the order distance, coins, score, one per button.
            Invoke("PlaySoundDistance", 0.25f);
            Invoke("PlaySoundCoins", 0.5f);
            Invoke("PlaySoundScore", 0.75f);
        }
        else
        {
            Wait(false);
			// A SecurityError makes the network manager re-initialise before the error event is
			// raised; other error types only raise the event.
			if (_data["error"]["type"].ToString() == "SecurityError")
			{
				LANROREX_StaticFunctions.GetNetworkManager().ReInitNetwork();
			}
			
            if (evtConnexionError != null)
                evtConnexionError(this);
        }
    }

    void PlaySoundDistance()
    {
        // Sends a press to the button so its sound component plays; DontRequireReceiver avoids an
        // error when nothing handles OnPress.
        scrptBtnSoundDistance.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
    }

    void PlaySoundCoins()
    {
        scrptBtnSoundCoins.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
    }

    void PlaySoundScore()
    {
        scrptBtnSoundScore.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Marks every id in the array as unlocked, then starts the display chain with a 2 second
    /// delay. An empty array still calls ShowAchievements, which then stops coroutines.
    /// </summary>
    void ParseAchievements(JsonData achievements)
    {
        for (int i = 0; i < achievements.Count; ++i)
        {
            JsonData achievement = achievements[i];

            string sAchievementId = achievement["_id"].ToString();

            scrptDataManager.AchievementUnlocked(sAchievementId);
        }

        ShowAchievements(2.0f);
    }
    
    /// <summary>
    /// Shows one pending achievement per call. The window's evtTweenFinished leads back here
    /// through OnAchievementShown with no delay, so achievements play one after another. An empty
    /// key ends the chain and stops this component's coroutines.
    /// </summary>
    void ShowAchievements(float _fDelay)
    {
        string sAchievementKey = scrptDataManager.GetPendingAchievement();

        if (sAchievementKey != string.Empty)
        {
            // The chain ends only once GetPendingAchievement returns an empty key, so it relies on
            // ConsumeAchievement taking this key out of the pending set.
            AdditionnalCollection.Achievement _achievement = scrptDataManager.ConsumeAchievement(sAchievementKey);

            scrptAchivementWindow.ShowAnimatedAchivement(_achievement, _fDelay);

        }
        else
        {
            StopAllCoroutines();
        }
    }
    
    void OnAchievementShown()
    {
        ShowAchievements(0.0f);
    }

    /// <summary>
    /// Plays the same visual sequence as a successful server reply, without achievements or rank
    /// labels.
    /// </summary>
    public void ForceIsReady()
    {
        Wait(false);

        tweenBtnCoins.Reset();
        tweenBtnDistance.Reset();
        tweenBtnScore.Reset();

        tweenBtnCoins.enabled = true;
        tweenBtnDistance.enabled = true;
        tweenBtnScore.enabled = true;

        Invoke("PlaySoundDistance", 0.25f);
        Invoke("PlaySoundCoins", 0.5f);
        Invoke("PlaySoundScore", 0.75f);
    }

    /// <summary>
    /// Sets Wait(true), so the screen stays waiting until DataReceivedFromServer or ForceIsReady
    /// clears it.
    /// </summary>
    public void SetValues(int _iCoins, int _iDistance, int _iScore)
    {

        Wait(true);

        // The n0 format adds group separators and no decimals; for example, 12345 becomes 12,345
        // under an English culture.
        lblTotalScore.text = _iScore.ToString("n0") + " " + Language.Get("RESULTS_PTS");
        lblDistance.text = _iDistance.ToString("n0") + " " + Language.Get("RESULTS_DISTANCEUNIT");
        lblCoins.text = _iCoins.ToString("n0");

        //stats
        iDistance = _iDistance;

        //INIT NONO COUNT, 
        lblNonosAmount.text = LANROREX_StaticFunctions.GetDataManager().GetNbNonos() + string.Empty;

        // Each button is moved to the base's offset x while keeping its tween's start y. That
        // position then becomes the tween start, so the later slide-in begins from the offset.
        trsfScore.localPosition = new Vector3(vGUIOffSetForTween.x, tweenBtnScore.from.y, 0.0f);
        trsfDistance.localPosition = new Vector3(vGUIOffSetForTween.x, tweenBtnDistance.from.y, 0.0f);
        trsfCoins.localPosition = new Vector3(vGUIOffSetForTween.x, tweenBtnCoins.from.y, 0.0f);

        tweenBtnCoins.from    = trsfCoins.localPosition;
        tweenBtnDistance.from = trsfDistance.localPosition;
        tweenBtnScore.from    = trsfScore.localPosition;
    }

    /// <summary>
    /// Disables all buttons at once, then hides the screen one second later.
    /// </summary>
    public void DelayedHideGUI()
    {
        DeActivateAllButtons(false);
        Invoke("HideGUI", 1f);
    }

    /// <summary>
    /// Stops the score label tween; the flag is not read.
    /// </summary>
    void ScoreIncrementEnded(bool _bEnd)
    {
        tweenScoreLbl.enabled = false;
    }

    /// <summary>
    /// Restarts the score label tween from its start on each call; the string is not read.
    /// </summary>
    void ScoreIncremented(string _sScore)
    {
        tweenScoreLbl.Reset();
        tweenScoreLbl.Play(true);
    }

    /// <summary>
    /// Detaches the achievement chain and stops the window's tween before raising the event, so no
    /// further achievement is shown after a restart.
    /// </summary>
    public void OnBtnRestartClicked() // onclik btn restart aggain
    {
        scrptAchivementWindow.evtTweenFinished -= OnAchievementShown;
        scrptAchivementWindow.StopTween();

        if (evtBtnRestartCliked != null) 
            evtBtnRestartCliked(this);
    } 

    public void OnBtnNonosClicked()
    {
        if (evtBtnNonosClicked != null)
            evtBtnNonosClicked(this);
    }

    /// <summary>
    /// Stops coroutines, which pauses the achievement display, and subscribes for one share
    /// response. The handler unsubscribes itself and resumes achievements after 0.5 s.
    /// </summary>
    public void OnBtnShareCliked()
    {
        StopAllCoroutines();
        scrptShare.evtFacebookShare += OnShareResponse;
        // The message embeds the last distance, formatted like the results label.
        scrptShare.FacebookShare(Language.Get("SHARE_SHARE_GAME_TEXT_SCORE_PART1") + " " + iDistance.ToString("n0") + " " + Language.Get("SHARE_SHARE_GAME_TEXT_SCORE_PART2") + "\n" + Language.Get("SHARE_SHARE_GAME_TEXT"));
        // partager distance
    }

    void OnShareResponse(string _sResponse)
    {
        scrptShare.evtFacebookShare -= OnShareResponse;
        ShowAchievements( 0.5f);
    }

    public void OnBtnConnectClicked()
    {
        if (evtBtnConnectCliked != null)
            evtBtnConnectCliked(this);
    }

    public void OnBtnHighScoreClicked()
    {
        if (evtBtnHighScoreCliked != null)
            evtBtnHighScoreCliked(this);
    }

    public void OnBtnMarketClicked()
    {
        if (evtBtnMarketCliked != null)
            evtBtnMarketCliked(this);
    } 

    public void OnBtnOptionsClicked()
    {
        if (evtBtnOptionsCliked != null)
            evtBtnOptionsCliked(this);
    } 

    public void OnBtnGoBackToMenuClicked()
    {
        if (evtBtnGoBackToMenuCliked != null)
            evtBtnGoBackToMenuCliked(this);
    } 

    void Update()
    {
        // Escape acts as the back-to-menu button while buttons are not blocked.
        if (!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
        {
            OnBtnGoBackToMenuClicked();
        }
    }

    public void OnBtnBillzClicked()
    {
        if (evtBtnBillzCliked != null)
            evtBtnBillzCliked(this);
    }
}
