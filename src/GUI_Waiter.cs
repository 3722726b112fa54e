using System.Collections;
using UnityEngine;

/// <summary>
/// Waiting overlay shown during server calls. The timed form hides itself after the timeout, counted
/// in real time so it also runs while the game is paused.
/// </summary>
public class GUI_Waiter : GUI_Base
{
    public void ShowGUI(GUI_Base _scrptPreviousGUI, float _fTimeOut)
    {
        base.ShowGUI(_scrptPreviousGUI);
        StartCoroutine(DelayedHide(Time.realtimeSinceStartup + _fTimeOut));
    }

    /// <summary>
    /// Hiding deactivates the waiter, which stops this coroutine, so an earlier Wait(false) wins.
    /// </summary>
    IEnumerator DelayedHide(float _fEndTime)
    {
        while (Time.realtimeSinceStartup < _fEndTime)
            yield return null;

        HideGUI();
        // Same as Wait(false): the screen that waited becomes the current GUI again.
        if (scrptPreviousGUI != null)
            LANROREX_StaticFunctions.scrptCurrentGui = scrptPreviousGUI;
    }
}
