using UnityEngine;
using System.Collections;

/// <summary>
/// Base for menu screens that slide in and out horizontally. A slide plays a menu sound and blocks
/// its buttons while hiding, then re-enables them just before the screen is deactivated.
/// </summary>
public class GUI_Base : MonoBehaviour
{
    /// <summary>
    /// Script du panel principal de cet objet
    /// </summary>
    public UIPanel scrptPanel;
    /// <summary>
    /// Script de la gui qui apelle le GUI_Base courant (geré par GUI_Manager)
    /// </summary>
    [HideInInspector]
    public GUI_Base scrptPreviousGUI;
    /// <summary>
    /// L'objet est instancié et défini dans l'écran actuel
    /// </summary>
    protected bool bIsAwaken = false;
    /// <summary>
    /// Le script de tween
    /// </summary>
    protected TweenPosition scrptTween = null;
    /// <summary>
    /// Offset de position pour les tweens
    /// </summary>
    protected Vector3 vGUIOffSetForTween;
    /// <summary>
    /// Script de root de l'ui
    /// </summary>
    protected UIRoot scrptRoot;
    /// <summary>
    /// Script du waiter
    /// </summary>
    protected GUI_Waiter scrptGUIWaiter;
    /// <summary>
    /// Sons globaux
    /// </summary>
    protected TWEAK_Sound scrptGlobalSound;
    /// <summary>
    /// Caméra de la GUI
    /// </summary>
    protected Camera curCam;
    /// <summary>
    /// Les boutons sont bloqués
    /// </summary>
    protected bool bBlockedButton;
    /// <summary>
    /// Appelé au premier lancement du GUI_Base peu importe l'état d'activité
    /// </summary>
    protected virtual void Awake() { bIsAwaken = true; }

    public virtual void SetGUIWaiter(GUI_Waiter _scrptGUIWaiter)
    {
        scrptGUIWaiter = _scrptGUIWaiter;
    }

    /// <summary>
    /// Hiding the waiter also makes this screen the current GUI again, since the waiter may have
    /// taken that role while shown.
    /// </summary>
    protected void Wait(bool _bWait)
    {
        if (_bWait == true)
            scrptGUIWaiter.ShowGUI(this);
        else
        {
            scrptGUIWaiter.HideGUI();
            // cf probleme initialisation billz
            LANROREX_StaticFunctions.scrptCurrentGui = this;
        }
    }

    protected void Wait(bool _bWait, float _fTimeOut)
    {
        if (_bWait == true)
            scrptGUIWaiter.ShowGUI(this, _fTimeOut);
        else
        {
            scrptGUIWaiter.HideGUI();
            // cf probleme initialisation billz
            LANROREX_StaticFunctions.scrptCurrentGui = this;
        }
    }

    // ----------------------------------------------------------

    #region HIDE ET SHOW GUI

    /// <summary>
    /// Permet de paramétrer le curseur pour qu'il ne bouge pas durant les tween
    /// </summary>
    IEnumerator DelayedShowGUITween()
    {
        // The short delay gives the panel time to settle before its widgets are marked static for
        // the slide.
        yield return new WaitForSeconds(.1f);
        scrptPanel.widgetsAreStatic = true;
        SetupTween(scrptTween, transform.localPosition, Vector3.zero, TweenShowFinished, 0.0f);
    }

    /// <summary>
    /// Turns off every child collider, so no button can be clicked. Only active children are found,
    /// so inactive ones keep their state.
    /// </summary>
    public virtual void DisableButtons()
    {
        bBlockedButton = true;
        Collider[] tColliders = gameObject.GetComponentsInChildren<Collider>();
        foreach (Collider colCollider in tColliders)
            colCollider.enabled = false;
    }

    public virtual void EnableButtons()
    {
        bBlockedButton = false;
        Collider[] tColliders = gameObject.GetComponentsInChildren<Collider>();
        foreach (Collider colCollider in tColliders)
            colCollider.enabled = true;
    }

    /// <summary>
    /// The offset is one screen width in UI units. With activeHeight 768 on a 1024x768 screen,
    /// fPropGUI is 1 and the offset is (1024,0,0). _iOffSet 1 places the screen off to the right,
    /// -1 off to the left, 0 centred.
    /// </summary>
    public virtual void InitGUI(Camera _camCamera, bool _bIsNotActive, int _iOffSet, UIRoot _scrptRoot)
    {
        if (scrptGlobalSound == null)
            scrptGlobalSound = GameObject.FindGameObjectWithTag("GlobaleSound").GetComponent<TWEAK_Sound>();

        scrptRoot = _scrptRoot;
        // The multiply by 1.0f forces float division; integer division would truncate the ratio to
        // 0.
        float fPropGUI = scrptRoot.activeHeight / (Screen.height * 1.0f);
        vGUIOffSetForTween = new Vector3(Screen.width * fPropGUI,0,0);

        transform.parent = _camCamera.transform;
        transform.localScale = new Vector3(1,1,1);
        transform.localPosition = vGUIOffSetForTween * _iOffSet;
        curCam = _camCamera;
        SetCameraForUI(_camCamera);
        // Deactivation waits so the screen can finish its own initialisation while active first.
        if (_bIsNotActive)        
            StartCoroutine(DelayedDesactive());
        
    }

    /// <summary>
    /// Must run before each slide, because the screen size or aspect may have changed since
    /// InitGUI.
    /// </summary>
    public void RecomputeOffSet()
    {
        float fPropGUI = scrptRoot.activeHeight / (Screen.height * 1.0f);
        vGUIOffSetForTween = new Vector3(Screen.width * fPropGUI,0,0);
    }

    protected virtual void GuiShown()
    { 
        LANROREX_StaticFunctions.scrptCurrentGui = this;
    }
    /// <summary>
    /// Ce coroutine attend une demi-seconde avant de se désactiver afin d'éviter les problèmes d'initialisation
    /// </summary>
    IEnumerator DelayedDesactive()
    {
        yield return new WaitForSeconds(.5f);
        NGUITools.SetActive(gameObject, false);
    }
    /// <summary>
    /// Cette fonction doit être appelée par n'importe quelle gui afin d'instancier un préfab
    /// </summary>
    /// <param name="_scrptInstantiated">Scrpt de la GUI déjà instanciée</param>
    public GUI_Base CreateGUI(GUI_Base _scrptInstantiated)
    {
        GUI_Base scrptNew;
        if (_scrptInstantiated == null)
        {
            GameObject goGui = GameObject.Instantiate(gameObject) as GameObject;
            scrptNew = goGui.GetComponent<GUI_Base>();
        }
        else        
            scrptNew = _scrptInstantiated;
        
        return scrptNew;
    }

    public void SetCameraForUI(Camera _camCamera)
    {
        // The true argument includes inactive children, so anchors on hidden widgets also get the
        // camera.
        UIAnchor[] scrptAnchors = gameObject.GetComponentsInChildren<UIAnchor>(true);
        foreach (UIAnchor scrptAnchor in scrptAnchors)
            scrptAnchor.uiCamera = _camCamera;        
    }

    protected void DeActivateAllButtons(bool _b)
    {
        UIButton[] scrptButtons = gameObject.GetComponentsInChildren<UIButton>();
        foreach (UIButton scrptButton in scrptButtons)
            NGUITools.SetActive(scrptButton.gameObject, _b);        
    }
    #endregion

    #region SHOW PREVIOUS GUI
    /// <summary>
    /// Affiche l'écran précédent
    /// </summary>
    protected void ShowPreviousGUI()
    {
        // The previous screen is shown before this one hides, so at no moment is neither screen
        // active. Throws if scrptPreviousGUI was never set.
        scrptPreviousGUI.ShowGUI(this);
        HideGUI();
    }

    #endregion

    #region TWEEN

    /// <summary>
    /// Set le positionnement de la GUI de manière a ce qu'elle soit hors champs a droite
    /// </summary>
    public void OffSetGUIForTweenIn()
    {
        RecomputeOffSet();
        transform.localPosition = vGUIOffSetForTween;
    }

    /// <summary>
    /// Set le positionnement de la GUI de manière a ce qu'elle soit hors champs a gauche
    /// </summary>
    public void OffSetGUIForTweenInLeft()
    {
        RecomputeOffSet();
        transform.localPosition = -vGUIOffSetForTween;
    }
    /// <summary>
    /// Décale la GUI vers la droite
    /// </summary>
    public virtual void HideGUITweenToRight()
    {
        RecomputeOffSet();
        // Buttons stay blocked until the hide tween ends; TweenHideFinished re-enables them before
        // deactivating.
        DisableButtons();
        scrptPanel.widgetsAreStatic = true;
        SetupTween(scrptTween, transform.localPosition, vGUIOffSetForTween, TweenHideFinished, 0.0f);
    }
    /// <summary>
    /// Décale la GUI vers la droite avec délai
    /// </summary>
    public void HideGUITweenToRight(float _fDelay)
    {
        RecomputeOffSet();
        DisableButtons();
        scrptPanel.widgetsAreStatic = true;
        SetupTween(scrptTween, transform.localPosition, vGUIOffSetForTween, TweenHideFinished, _fDelay);
    }	

	public void HideGUITweenToLeft()	
	{
        RecomputeOffSet();
        DisableButtons();
        scrptPanel.widgetsAreStatic = true;
        SetupTween(scrptTween, transform.localPosition, -vGUIOffSetForTween, TweenHideFinished, 0.0f);		
	}

	public void HideGUITweenToLeft(float _fDelay)	
	{
        RecomputeOffSet();
        DisableButtons();
        scrptPanel.widgetsAreStatic = true;

        SetupTween(scrptTween, transform.localPosition, -vGUIOffSetForTween, TweenHideFinished, _fDelay);		
	}

    IEnumerator DelayedHideGUITween(Vector3 _vDst)
    {
        yield return new WaitForSeconds(.1f);
        SetupTween(scrptTween, transform.localPosition, _vDst, TweenHideFinished, 0.0f);
    }

    /// <summary>
    /// Starts at _iOffSet screen widths away and slides to the centre. The object is activated
    /// before GuiShown so the override sees an active screen.
    /// </summary>
    public virtual void ShowGUITween(GUI_Base _scrptPreviousGUI, int _iOffSet)
    {
        RecomputeOffSet();
        transform.localPosition = vGUIOffSetForTween * _iOffSet;

        NGUITools.SetActive(gameObject, true);

        GuiShown();

        // Setting static to false then true forces the panel to refresh its widgets once before
        // freezing them for the slide.
        scrptPanel.widgetsAreStatic = false;
        scrptPreviousGUI = _scrptPreviousGUI;
     
        scrptPanel.widgetsAreStatic = true;
        SetupTween(scrptTween, transform.localPosition, Vector3.zero, TweenShowFinished, 0.0f);
    }

    public virtual void ShowGUITween(GUI_Base _scrptPreviousGUI, int _iOffSet, float _fDelay)
    {
        RecomputeOffSet();

        transform.localPosition = vGUIOffSetForTween * _iOffSet;
        NGUITools.SetActive(gameObject, true);

        GuiShown();

        scrptPanel.widgetsAreStatic = false;
        scrptPreviousGUI = _scrptPreviousGUI;
     
        scrptPanel.widgetsAreStatic = true;
        SetupTween(scrptTween, transform.localPosition, Vector3.zero, TweenShowFinished, _fDelay);
    }

    /// <summary>
    /// Slides in from the current position, so call OffSetGUIForTweenIn or OffSetGUIForTweenInLeft
    /// first, or nothing will move.
    /// </summary>
    public virtual void ShowGUITween(GUI_Base _scrptPreviousGUI)
    {
        RecomputeOffSet();

        NGUITools.SetActive(gameObject, true);
        GuiShown();

        scrptPanel.widgetsAreStatic = false;
        scrptPreviousGUI = _scrptPreviousGUI;

        scrptPanel.widgetsAreStatic = true;
        SetupTween(scrptTween, transform.localPosition, Vector3.zero, TweenShowFinished, 0.0f);
    }	

    /// <summary>
    /// Reuses one TweenPosition per screen, created on first use. Reset restarts it from _vFrom
    /// even if a previous slide was still running.
    /// </summary>
    private void SetupTween(TweenPosition _Tween, Vector3 _vFrom, Vector3 _vTo, UITweener.OnFinished _onFinished, float _fDelay)
    {
        if (_Tween == null)
        {
            _Tween = this.gameObject.AddComponent<TweenPosition>();
            scrptTween = _Tween;
        }
        if (scrptGlobalSound == null)
            scrptGlobalSound = GameObject.FindGameObjectWithTag("GlobaleSound").GetComponent<TWEAK_Sound>();

       scrptGlobalSound.PlaySoundMenu("hud_switch",.3f);

        _Tween.delay = _fDelay;
        _Tween.from = _vFrom;
        _Tween.to = _vTo;
        _Tween.duration = 0.35f;
        // Ignoring time scale keeps menus sliding while the game is paused with timeScale 0.
        _Tween.ignoreTimeScale = true;
        _Tween.method = UITweener.Method.EaseInOut;
        _Tween.onFinished = _onFinished;
        _Tween.Reset();
        _Tween.enabled = true;
    }

    protected virtual void TweenShownFinished() { }

    protected virtual void TweenHideFinished() { }

    void TweenShowFinished(UITweener _tween)
    {
        scrptPanel.widgetsAreStatic = false;
        TweenShownFinished();
    }

    /// <summary>
    /// The subclass hook runs first, then buttons are re-enabled so the screen is usable when shown
    /// again, and only then is it deactivated.
    /// </summary>
    void TweenHideFinished(UITweener _tween)
    {
        TweenHideFinished();
        EnableButtons();
        HideGUI();
    }

    #endregion

    // ----------------------------------------------------------

    #region FIN DE GUI

    public virtual void ShowGUI(GUI_Base _scrptPreviousGUI)
    {
        GuiShown();
        scrptPanel.widgetsAreStatic = false;
        transform.localPosition = Vector3.zero;
        scrptPreviousGUI = _scrptPreviousGUI;
        NGUITools.SetActive(gameObject, true);   
    }	

	public virtual void HideGUI()
	{
        NGUITools.SetActive(gameObject, false);		
	}

    public void DestroyGui()
    {
        Destroy(gameObject);
    }

    public void SetPreviousGUI(GUI_Base _scrptPreviousGUI)
    {
        scrptPreviousGUI = _scrptPreviousGUI;
    }

    #endregion
}
