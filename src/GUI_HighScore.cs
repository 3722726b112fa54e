/*
 * Runs the leaderboard screen. A popup picks the board, and each pick puts the screen into waiting
 * while the data manager fetches that board; the reply comes back to OnHighScoreReceived by method
 * name. The reply becomes rows: the top list, one dotted separator row and, when the user is
 * logged in, a second list. The player's own row gets its own colour, and its rank and value are
 * kept for the share text. Each refresh destroys the previous rows before creating new ones in the
 * grid, then stretches two line transforms to the panel height.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class GUI_HighScore : GUI_Base
{
    public event ButtonHandler evtBtnBackCliked;
    public event ButtonHandler evtBtnBillzCliked;
    public event ButtonHandler evtBtnConnectCliked;
    public event ButtonHandler evtConnexionError;

    public UIGrid scrptGrid;
    public UIDraggablePanel scrptDragablePanel;

    public GameObject goHighScoreWindowPrefab;

    public Transform trsfLine0;
    public Transform trsfLine1;

    public UIPopupList scrptPopUp;

    int iCurLevel;
    /// <summary>
    /// Last popup selection, reused to reload the board when the screen is shown again.
    /// </summary>
    string sCurSelection;

    /// <summary>
    /// Player rank, value and unit from the last reply, used in the share text; rank and value stay
    /// empty when the player's name is in neither list.
    /// </summary>
    string sCurRank;
    string sCurValue;
    string sCurType;

    Dictionary<string, GUI_HighScoreWindow> dHighScoreWindows;

    protected override void GuiShown()
    {
        base.GuiShown();
    }

    /// <summary>
    /// Receives the popup's new item and reloads that board.
    /// </summary>
    void OnSelectionChange(string _sItem)
    {
        SwitchHighScore(_sItem);
    }

    void SwitchHighScore(string _sItem)
    {
        Wait(true);

        sCurSelection = _sItem;
        FillHighScore(_sItem);
    }

    public void OnBtnShareCliked()
    {
        StopAllCoroutines();
        // Rank "1" uses a different suffix text from every other rank.
        string sRankSuffix = (sCurRank == "1") ? Language.Get("SHARE_SHARE_GAME_TEXT_HIGHSCORE_PART2") : Language.Get("SHARE_SHARE_GAME_TEXT_HIGHSCORE_PART2b");
        LANROREX_StaticFunctions.GetShareManager().FacebookShare(Language.Get("SHARE_SHARE_GAME_TEXT_HIGHSCORE_PART1") + " "
                                                            + sCurRank
                                                            + sRankSuffix + " "
                                                            + Language.Get("SHARE_SHARE_GAME_TEXT_HIGHSCORE_PART3") + " "
                                                            + sCurValue +" "+ sCurType + "." + "\n"
                                                            + Language.Get("SHARE_SHARE_GAME_TEXT"));
    }

    /// <summary>
    /// On the first show the popup is filled and its first item selected. Later shows reload the
    /// last selection directly.
    /// </summary>
    protected override void TweenShownFinished()
    {
        
        if (scrptPopUp.items.Count == 0)
        {
            scrptPopUp.items.Add(Language.Get("HIGHSCORE_SCORE"));
            scrptPopUp.items.Add(Language.Get("HIGHSCORE_DISTANCE"));
            scrptPopUp.items.Add(Language.Get("HIGHSCORE_BILLZ"));

            scrptPopUp.selection = scrptPopUp.items[0];
        }
        else
        {
            SwitchHighScore(sCurSelection);
        }
    }
     
    public void FillHighScore(string _sSort)
    {
        // The reply is delivered by name to OnHighScoreReceived on this object; the sort string is
        // the popup item.
        LANROREX_StaticFunctions.GetDataManager().GetHighScores(this.gameObject, "OnHighScoreReceived", _sSort);
    }

    void OnHighScoreReceived(JsonData _dataHighScore)
    {
        // The wait is cleared before the status is checked, so it also ends on errors.
        Wait(false);

        if (_dataHighScore["status"].ToString() == "success")
        {
            Color colorDark = new Color(218f / 255f, 83f / 255f, 30f / 255f);
            Color colorLight = new Color(243f / 255f, 138f / 255f, 39f / 255f);
            Color colorPlayer = new Color(122f / 255f, 166f / 255f, 61f / 255f);
            
            ClearScrollView();
            sCurRank = string.Empty;
            sCurValue = string.Empty;
                        
            Dictionary<string, AdditionnalCollection.HighScore> dPlayerHighScore = new Dictionary<string, AdditionnalCollection.HighScore>();
                        
            AdditionnalCollection.HighScore _highscore;
            string sScoreType = string.Empty;

            string sPlayerName = LANROREX_StaticFunctions.GetNetworkManager().GetUserPseudo();

            // Only score, billz and distance get a unit; any other selection leaves the unit
            // empty.
            switch (sCurSelection)
            {
                case "score":
                    sScoreType = Language.Get("HIGHSCORE_UNIT_SCORE");
                    break;
                case "billz":
                    sScoreType = Language.Get("HIGHSCORE_UNIT_BILLZ");
                    break;
                case "distance":
                    sScoreType = Language.Get("HIGHSCORE_UNIT_DISTANCE");
                    break;
            }
            sCurType = sScoreType;
                        
            int iIndex = 0;
            for (int i = 0; i < _dataHighScore["data"]["highscore"].Count; ++i)
            {
                JsonData data = _dataHighScore["data"]["highscore"][i];
                                
                _highscore = new AdditionnalCollection.HighScore();
                // Row ids are the loop index as text and serve as dictionary keys.
                _highscore.sId = i + string.Empty;
                _highscore.sName = data["pseudo"].ToString();
                _highscore.sScore = data["score"].ToString();
                _highscore.sRank = data["rank"].ToString();
                _highscore.sScoreType = sScoreType;

                // The row is matched by name: the one whose pseudo equals the user's pseudo gets
                // the player colour and sets the share rank and value. Other rows alternate colour
                // by index parity.
                if (_highscore.sName == sPlayerName)
                {
                    _highscore.bgColor = colorPlayer;
                    sCurRank = _highscore.sRank;
                    sCurValue = _highscore.sScore;
                }
                else if (i % 2 == 0)
                {
                    _highscore.bgColor = colorDark;
                }
                else
                {
                    _highscore.bgColor = colorLight;
                }

                dPlayerHighScore.Add(_highscore.sId, _highscore);

                ++iIndex;
            }

            // Separator row after the top list, coloured by the next parity; for example, after 10
            // rows its index is 10, which is even, so it gets the dark colour.
            _highscore = new AdditionnalCollection.HighScore();
            _highscore.sId = iIndex + string.Empty;
            _highscore.sName = ".........................";
            _highscore.sScore = "...........";
            _highscore.sRank = "...........";
            _highscore.sScoreType = string.Empty;
            if (iIndex % 2 == 0)
            {
                _highscore.bgColor = colorDark;
            }
            else
            {
                _highscore.bgColor = colorLight;
            }
            dPlayerHighScore.Add(_highscore.sId, _highscore);
            ++iIndex;

            // Only logged-in users get the second list.
            if (LANROREX_StaticFunctions.GetNetworkManager().GetIsLogged())
            {
                for (int i = 0; i < _dataHighScore["data"]["highscore_others"].Count; ++i)
                {
                    JsonData data = _dataHighScore["data"]["highscore_others"][i];

                    _highscore = new AdditionnalCollection.HighScore();
                    // Ids continue after the separator. With 10 top rows iIndex starts at 11 here
                    // and both it and i grow each step, giving 11, 13, 15 and so on; these never
                    // repeat an earlier key, so Add does not throw.
                    _highscore.sId = (iIndex + i) + string.Empty;
                    _highscore.sName = data["pseudo"].ToString();
                    _highscore.sScore = data["score"].ToString();
                    _highscore.sRank = data["rank"].ToString();
                    _highscore.sScoreType = sScoreType;

                    if (_highscore.sName == sPlayerName)
                    {
                        _highscore.bgColor = colorPlayer;
                        sCurRank = _highscore.sRank;
                        sCurValue = _highscore.sScore;
                    }
                    else if (i % 2 == 0)
                    {
                        _highscore.bgColor = colorDark;
                    }
                    else
                    {
                        _highscore.bgColor = colorLight;
                    }

                    dPlayerHighScore.Add(_highscore.sId, _highscore);

                    ++iIndex;
                }
            }

            // New dictionary for the rows created below; ClearScrollView has already destroyed the
            // previous ones.
            dHighScoreWindows = new Dictionary<string, GUI_HighScoreWindow>();

            foreach (KeyValuePair<string, AdditionnalCollection.HighScore> _scrptHighScore in dPlayerHighScore)
            {
                CreateHighScore(_scrptHighScore.Value);
            }

            scrptGrid.Reposition();
            // The two lines are stretched to the content height only after the grid has laid out
            // the rows; ClearScrollView sets them back to zero height.
            trsfLine0.localScale = new Vector3(1, scrptDragablePanel.bounds.size.y, 0);
            trsfLine1.localScale = new Vector3(1, scrptDragablePanel.bounds.size.y, 0);
        }
        else
        {
			if (_dataHighScore["error"]["type"].ToString() == "SecurityError")
			{
				LANROREX_StaticFunctions.GetNetworkManager().ReInitNetwork();
			}
			
            if (evtConnexionError != null)
                evtConnexionError(this);
        }
    }

    void CreateHighScore(AdditionnalCollection.HighScore _scrptHighScore)
    {
        // Each row is registered by id, parented to the grid with unit scale and bound to the drag
        // panel so it scrolls with the list.
        GameObject goHighScoreWindow = GameObject.Instantiate(goHighScoreWindowPrefab) as GameObject;
        GUI_HighScoreWindow scrptHighScoreWindow = goHighScoreWindow.GetComponent<GUI_HighScoreWindow>();
        dHighScoreWindows.Add(_scrptHighScore.sId, scrptHighScoreWindow);

        goHighScoreWindow.transform.parent = scrptGrid.transform;
        goHighScoreWindow.transform.localScale = Vector3.one;
        scrptHighScoreWindow.Init(scrptDragablePanel, _scrptHighScore);
    }

    void ClearScrollView()
    {
        trsfLine0.localScale = new Vector3(1, 0, 0);
        trsfLine1.localScale = new Vector3(1, 0, 0);

        if (dHighScoreWindows != null)
        {
            foreach (KeyValuePair<string, GUI_HighScoreWindow> _scrptHighScoreWindow in dHighScoreWindows)
            {
                // Destroy only takes effect later in the frame, so detaching first keeps the
                // grid's next Reposition from counting the row.
                _scrptHighScoreWindow.Value.transform.parent = null;
                GameObject.Destroy(_scrptHighScoreWindow.Value.gameObject);
            }
            dHighScoreWindows.Clear();
        }
    }

    public void OnBtnBackClicked()
    {
        if (evtBtnBackCliked != null)
            evtBtnBackCliked(this);
    }

    void Update()
    {
        if (!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
        {
            OnBtnBackClicked();
        }
    }

    public void OnBtnBillzClicked()
    {
        if (evtBtnBillzCliked != null)
            evtBtnBillzCliked(this);
    }

    public void OnBtnConnectClicked()
    {
        if (evtBtnConnectCliked != null)
            evtBtnConnectCliked(this);
    }
}
