using System.Collections;
using UnityEngine;

/// <summary>
/// Achievement popup. The component sits on an object that stays active; only the child goWindow is
/// shown and hidden. Delays are counted in real time.
/// </summary>
public class GUI_AchievementWindow : MonoBehaviour
{
    public event AdditionnalCollection.SimpleAction evtTweenFinished;

    public GameObject goWindow;
    public UILabel lblName;
    public UILabel lblDescription;
    public float fShowDuration = 2.5f;

    /// <summary>
    /// Bumped by each show and by StopTween, so an older popup coroutine ends silently.
    /// </summary>
    int iShowId;

    bool bShown;

    /// <summary>
    /// The screen's recursive activation shows the window too: it is hidden again until a popup is due.
    /// </summary>
    void OnEnable()
    {
        if (!bShown && goWindow.activeSelf)
            NGUITools.SetActive(goWindow, false);
    }

    public void ShowAnimatedAchivement(AdditionnalCollection.Achievement _achievement, float _fDelay)
    {
        StartCoroutine(ShowWindow(_achievement, _fDelay, ++iShowId));
    }

    public void StopTween()
    {
        ++iShowId;
        bShown = false;
        NGUITools.SetActive(goWindow, false);
    }

    IEnumerator ShowWindow(AdditionnalCollection.Achievement _achievement, float _fDelay, int _iId)
    {
        float fEnd = Time.realtimeSinceStartup + _fDelay;
        while (Time.realtimeSinceStartup < fEnd)
            yield return null;
        if (_iId != iShowId)
            yield break;

        lblName.text = _achievement.sName;
        lblDescription.text = _achievement.sDescription;
        bShown = true;
        NGUITools.SetActive(goWindow, true);

        fEnd = Time.realtimeSinceStartup + fShowDuration;
        while (Time.realtimeSinceStartup < fEnd)
            yield return null;
        if (_iId != iShowId)
            yield break;

        bShown = false;
        NGUITools.SetActive(goWindow, false);
        if (evtTweenFinished != null)
            evtTweenFinished();
    }
}
