using UnityEngine;

/// <summary>
/// Rating prompt. Yes and No both set PlayerPrefs "bRated" so the prompt is not shown again.
/// </summary>
public class GUI_RateMe : GUI_Base
{
    public event ButtonHandler evtBtnYesCliked;
    public event ButtonHandler evtBtnNoCliked;
    public event ButtonHandler evtBtnLaterCliked;

    public string sMarketUrl;

    public void OnBtnYesClicked()
    {
        PlayerPrefs.SetInt("bRated", 1);
        Application.OpenURL(sMarketUrl);
        if (evtBtnYesCliked != null)
            evtBtnYesCliked(this);
    }

    public void OnBtnNoClicked()
    {
        PlayerPrefs.SetInt("bRated", 1);
        if (evtBtnNoCliked != null)
            evtBtnNoCliked(this);
    }

    public void OnBtnLaterClicked()
    {
        if (evtBtnLaterCliked != null)
            evtBtnLaterCliked(this);
    }
}
