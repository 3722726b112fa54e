/*
 * Rebuilds the achievements list text from the data manager each time the screen is shown. Back,
 * billz and connect clicks are raised as events with the screen as sender, and a listener decides
 * what each one does.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Achievements screen: one line per achievement ("[x]" unlocked, "[ ]" locked, name, description).
/// </summary>
public class GUI_Achievements : GUI_Base
{
    public event ButtonHandler evtBtnBackCliked;
    public event ButtonHandler evtBtnBillzCliked;
    public event ButtonHandler evtBtnConnectCliked;

    public UILabel lblList;

    protected override void GuiShown()
    {
        base.GuiShown();
        FillAchievement();
    }

    public void FillAchievement()
    {
        List<string> lLines = new List<string>();
        foreach (AdditionnalCollection.Achievement achievement in LANROREX_StaticFunctions.GetDataManager().GetAchievements())
            lLines.Add((achievement.bUnlocked ? "[x] " : "[ ] ") + achievement.sName + " - " + achievement.sDescription);

        // Lines are joined with newlines and no trailing one, so an empty achievement list leaves
        // the label empty.
        lblList.text = string.Join("\n", lLines.ToArray());
    }

    public void OnBtnBackClicked()
    {
        if (evtBtnBackCliked != null)
            evtBtnBackCliked(this);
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

    void Update()
    {
        // The back key works like the back button, except while GUI_Base has buttons blocked.
        if (!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
            OnBtnBackClicked();
    }
}
