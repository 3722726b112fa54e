/*
 * Toggles the sound and music settings stored in PlayerPrefs, tells the sound manager after each
 * change, and redraws both labels. Back, billz and connect clicks are raised as events with the
 * screen as sender.
 */
using UnityEngine;

/// <summary>
/// Options screen: sound and music switches saved in PlayerPrefs "CfgSound"/"CfgMusic" (1 on, 0 off).
/// </summary>
public class GUI_Options : GUI_Base
{
    public event ButtonHandler evtBtnBackCliked;
    public event ButtonHandler evtBtnBillzCliked;
    public event ButtonHandler evtBtnConnectCliked;

    public UILabel lblSound;
    public UILabel lblMusic;

    protected override void GuiShown()
    {
        base.GuiShown();
        UpdateLabels();
    }

    public void OnBtnSoundClicked()
    {
        // Toggle runs first, so the saved value has already changed when the sound manager is
        // told.
        Toggle("CfgSound");
        LANROREX_StaticFunctions.GetSound().MuteSoundChanged();
        UpdateLabels();
    }

    public void OnBtnMusicClicked()
    {
        Toggle("CfgMusic");
        LANROREX_StaticFunctions.GetSound().MuteMusicChanged();
        UpdateLabels();
    }

    void Toggle(string _sKey)
    {
        // A key that was never saved reads as 1 (on), so the first press turns it off. Any stored
        // value other than 1 counts as off and becomes 1.
        PlayerPrefs.SetInt(_sKey, PlayerPrefs.GetInt(_sKey, 1) == 1 ? 0 : 1);
    }

    void UpdateLabels()
    {
        lblSound.text = Language.Get(PlayerPrefs.GetInt("CfgSound", 1) == 1 ? "OPTIONS_ON" : "OPTIONS_OFF");
        lblMusic.text = Language.Get(PlayerPrefs.GetInt("CfgMusic", 1) == 1 ? "OPTIONS_ON" : "OPTIONS_OFF");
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
        if (!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
            OnBtnBackClicked();
    }
}
