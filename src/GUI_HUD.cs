/*
 * Runs the in-game overlay. It turns score, coins and distance into label text using suffixes from
 * the language table, swaps the currency sprite while a BillzX2 boost is owned, and builds one
 * icon per bought boost along the boost anchor. The texts are prepared in Start, and the setters
 * use those cached strings. The pause button and the boost anchor are shown and hidden together,
 * and Escape triggers pause only while the pause button is active and buttons are not blocked.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUI_HUD : GUI_Base
{
    public event ButtonHandler evtBtnPauseCliked;

    public GameObject goBtnPause; // hud paused
    public GameObject goBtnIconeBoostPrefab;
    public GameObject goAnchorIconBoost;

    public UILabel lblScore;
    public UILabel lblCoins;
    public UILabel lblDistance;    

    public UILabel lblScoreText;
    public UILabel lblDistanceText;

    public UISprite sprtBillz;
    public TWEAK_TweenPlayer scrptTweenShakeCoins;

    /// <summary>
    /// Filled by InitTexts; before that they are null, and string concatenation treats null as
    /// empty, so the setters just show the bare number.
    /// </summary>
    string sScoreText;    
    string sCoinsText;
    string sDistanceText;

    /// <summary>
    /// Icons from the last CreateBoostIcons call; null until the first call.
    /// </summary>
    List<TWEAK_BoostIcone> lBoostIcone;

    void Start()
    {
        InitTexts();
    }

    protected override void GuiShown()
    {
        base.GuiShown();

        scrptPanel.widgetsAreStatic = true;
        UpdateBillzIcone();
    }

    public void UpdateBillzIcone()
    {
        // A non-null result for BillzX2 means the boost is owned, and the boosted sprite is used.
        bool bBoostBillz = LANROREX_StaticFunctions.GetDataManager().GetBoost(AdditionnalCollection.eBoostType.BillzX2) != null;
        if (bBoostBillz)
        {
            sprtBillz.spriteName = "boost_billz";
        }
        else
        {
            sprtBillz.spriteName = "billz";
        }

    }

    public void OnBtnPauseClicked()
    {
        if (evtBtnPauseCliked != null)
            evtBtnPauseCliked(this);
    } 

    void Update()
    {
        if (!bBlockedButton && Input.GetKeyDown(KeyCode.Escape) && NGUITools.GetActive(goBtnPause))
        {
            OnBtnPauseClicked();
        }
    }

    public void InitTexts()
    {
        lblScoreText.text = Language.Get("INGAME_SCORE");
         
        sScoreText = " " + Language.Get("RESULTS_PTS");
        sDistanceText = " " + Language.Get("RESULTS_DISTANCEUNIT");
        sCoinsText = "X";
    }

    public void SetScore(int _iScore)
    {
        // No group separators here, unlike the results screen; for example, 1500 is followed by a
        // space and the RESULTS_PTS text.
        lblScore.text = _iScore + sScoreText;
    }

    public void SetCoins(int _iCoins)
    {
        // Coins show as the prefix X then the number, for example X42.
        lblCoins.text = sCoinsText + _iCoins;
    }

    public void SetDistance(int _iDistance)
    {
        lblDistance.text = _iDistance + sDistanceText;
    }

    public void HideButtonPause()
    {
        NGUITools.SetActive(goBtnPause, false);
        NGUITools.SetActive(goAnchorIconBoost, false);
    }

    public void ShowButtonPause()
    {
        NGUITools.SetActive(goBtnPause, true);
        NGUITools.SetActive(goAnchorIconBoost, true);
    }


    /// <summary>
    /// Destroys the icons from a previous call before building new ones, so calling it again
    /// replaces the set instead of adding to it.
    /// </summary>
    public void CreateBoostIcons()
    {
        if (lBoostIcone != null)
        {
            foreach (TWEAK_BoostIcone _scrpt in lBoostIcone)
            {
                if (_scrpt != null)
                    _scrpt.DestroyIcone();
            }
            lBoostIcone.Clear();
        }

        List<AI_Boost> lBoostBought = LANROREX_StaticFunctions.GetDataManager().GetAllBoughtBoost();
        lBoostIcone = new List<TWEAK_BoostIcone>();

        GameObject goBoostIcone;
        TWEAK_BoostIcone scrptBoostIcone;

        float fOffset = 0;

        foreach (AI_Boost _boost in lBoostBought)
        {
            goBoostIcone = GameObject.Instantiate(goBtnIconeBoostPrefab) as GameObject;
            scrptBoostIcone = goBoostIcone.GetComponent<TWEAK_BoostIcone>();
            scrptBoostIcone.scrptBoost = _boost;
            scrptBoostIcone.Unused();
            lBoostIcone.Add(scrptBoostIcone);
            
            
            
            // Icons run leftward from the anchor, 80 units apart: the first at x -40, the second
            // at -120, the third at -200.
            SetupButton(scrptBoostIcone, fOffset * -80f - 40f);

            ++fOffset;
        }
    }

    private void SetupButton(TWEAK_BoostIcone _scrptButton, float _fX)
    {
        _scrptButton.transform.parent = goAnchorIconBoost.transform;
        _scrptButton.transform.localPosition = new Vector3(_fX, 35.0f, 0.0f);

        UIButtonMessage scrptUIButtonMessage = _scrptButton.GetComponent<UIButtonMessage>();
        // Clicks are routed to the icon's own object, so each icon handles its own press.
        scrptUIButtonMessage.target = _scrptButton.gameObject;

        // Setup runs after the icon has been parented and positioned.
        _scrptButton.Setup();
    }
}
