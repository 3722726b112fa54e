using UnityEngine;

/// <summary>
/// Two-button dialog. In both ShowGUITween overloads the first key labels the RIGHT button and the
/// second the LEFT one; an empty key hides its button. All keys go through Language.Get.
/// </summary>
public class GUI_Confirmation : GUI_Base
{
    public event ButtonHandler evtBtnLeftCliked;
    public event ButtonHandler evtBtnRightCliked;

    public AdditionnalCollection.eConfirmationType confirmationType;

    public UILabel lblText;
    public UILabel lblBtnLeft;
    public UILabel lblBtnRight;
    public GameObject goBtnLeft;
    public GameObject goBtnRight;

    public void ShowGUITween(GUI_Base _scrptPreviousGUI, int _iOffSet, string _sKeyRight, string _sKeyLeft, string _sTextKey, AdditionnalCollection.eConfirmationType _type)
    {
        base.ShowGUITween(_scrptPreviousGUI, _iOffSet);
        Fill(_sKeyRight, _sKeyLeft, _sTextKey, _type);
    }

    public void ShowGUITween(GUI_Base _scrptPreviousGUI, string _sKeyRight, string _sKeyLeft, string _sTextKey, AdditionnalCollection.eConfirmationType _type)
    {
        base.ShowGUITween(_scrptPreviousGUI);
        Fill(_sKeyRight, _sKeyLeft, _sTextKey, _type);
    }

    /// <summary>
    /// Runs after the base show, whose recursive activation would otherwise re-show a hidden button.
    /// </summary>
    void Fill(string _sKeyRight, string _sKeyLeft, string _sTextKey, AdditionnalCollection.eConfirmationType _type)
    {
        confirmationType = _type;
        lblText.text = Language.Get(_sTextKey);
        SetButton(goBtnRight, lblBtnRight, _sKeyRight);
        SetButton(goBtnLeft, lblBtnLeft, _sKeyLeft);
    }

    void SetButton(GameObject _goBtn, UILabel _lblBtn, string _sKey)
    {
        bool bShown = !string.IsNullOrEmpty(_sKey);
        NGUITools.SetActive(_goBtn, bShown);
        if (bShown)
            _lblBtn.text = Language.Get(_sKey);
    }

    public void OnBtnLeftClicked()
    {
        if (evtBtnLeftCliked != null)
            evtBtnLeftCliked(this);
    }

    public void OnBtnRightClicked()
    {
        if (evtBtnRightCliked != null)
            evtBtnRightCliked(this);
    }

    void Update()
    {
        // The back key is the quit dialog's only way to cancel: it has no left button.
        if (!bBlockedButton && Input.GetKeyDown(KeyCode.Escape) && (NGUITools.GetActive(goBtnLeft) || confirmationType == AdditionnalCollection.eConfirmationType.QuitGame))
            OnBtnLeftClicked();
    }
}
