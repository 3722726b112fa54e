/*
 * Runs a second menu page whose buttons raise events for a listener, except one that opens a web
 * page directly. The nonos count is refreshed on each show, and Escape acts as back unless buttons
 * are blocked.
 */
using UnityEngine;

public class GUI_Home2 : GUI_Base
{
    public event ButtonHandler evtBtnOptionsCliked;
    public event ButtonHandler evtBtnAchievementsCliked;
    public event ButtonHandler evtBtnBackCliked;
    public event ButtonHandler evtBtnBillzCliked;
    public event ButtonHandler evtBtnHighScoreCliked;
    public event ButtonHandler evtBtnNonosClicked;
    public event ButtonHandler evtBtnConnectCliked;

    public UILabel lblNonosAmount;
    public UILabel lblBtnConnect;

    public void OnBtnBackClicked()
    {
        if (evtBtnBackCliked != null)
            evtBtnBackCliked(this);
    }

    public void OnBtnPlayFullGame()
    {
        // Opens the page in the platform's browser instead of raising an event.
        Application.OpenURL("http://www.game-site.example/full-version");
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

    public void OnBtnNonosClicked()
    {
        if (evtBtnNonosClicked != null)
            evtBtnNonosClicked(this);
    }

    public void OnBtnBillzClicked()
    {
        if (evtBtnBillzCliked != null)
            evtBtnBillzCliked(this);
    } 

    public void OnBtnOptionsClicked()
    {
        if (evtBtnOptionsCliked != null)
            evtBtnOptionsCliked(this);
    }

    public void OnBtnAchievementsClicked()
    {
        if (evtBtnAchievementsCliked != null)
            evtBtnAchievementsCliked(this);
    }
    
    void Update()
    {
        // Escape works only while buttons are not blocked, matching the other screens.
        if (!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
        {
            OnBtnBackClicked();
        }
    }

    protected override void GuiShown()
    {
        base.GuiShown();

        //INIT NONO COUNT, 
        lblNonosAmount.text = LANROREX_StaticFunctions.GetDataManager().GetNbNonos() + string.Empty;
    }
}
