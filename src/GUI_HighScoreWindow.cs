/*
 * Shows one leaderboard row. Init stores the row data and hooks the row into the scrolling panel,
 * then UpdateHighScore copies colour, name, score with unit, and rank onto the widgets;
 * UpdateHighScore needs Init first.
 */
using UnityEngine;
using LitJson;

public class GUI_HighScoreWindow : MonoBehaviour
{
    public UIDragPanelContents scrptDragPanelContent;

    AdditionnalCollection.HighScore scrptHighScore;

    public UILabel lblName;
    public UILabel lblScore;
    public UILabel lblRank;

    public UISprite sprtBg;

    public void Init(UIDraggablePanel _scrptDraggablePanel,  AdditionnalCollection.HighScore _scrptHighScore)
    {
        scrptHighScore = _scrptHighScore;
        scrptDragPanelContent.draggablePanel = _scrptDraggablePanel;

        UpdateHighScore();
    }

    public void UpdateHighScore()
    {
        sprtBg.color = scrptHighScore.bgColor;
        lblName.text = scrptHighScore.sName;
        // An empty unit leaves a trailing space, as on the separator row.
        lblScore.text = scrptHighScore.sScore + " " + scrptHighScore.sScoreType;
        lblRank.text = scrptHighScore.sRank;
    }
}
