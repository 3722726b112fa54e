using UnityEngine;

/****************************************************************/
/*CONTENT:											
/*	
/*	- Description: Class parent de chaque menu
/*	
/****************************************************************/
public class LANROREX_BaseMenu : IgnoreTimeScale 
{
	
	//Panel qui implemente le fade to black
	public TWEAK_FadeToBlack scrptFadeToBlackPrefab;
	//Root pour le gui
	public GameObject goRoot;
	//Camera
	protected Camera camCameraGui;
	//Root du GUI
	protected UIRoot scrptRoot;
	//Scripts tweak_atlasSwitcher
	protected TWEAK_AtlasSwitcher scrptAtlasSwitcher;
	/// <summary>
	/// Font atlases use the same switcher type as sprites.
	/// </summary>
	protected TWEAK_AtlasSwitcher scrptFontSwitcher;
	protected TWEAK_AtlasSwitcher scrptFont2Switcher;
	
	//Fonction pour créer le UIRoot du GUI
	protected void CreateUICamera ()
	{
		//Si le root n'existe pas, on le crée
		if(GameObject.FindGameObjectWithTag("GUIRoot") == null)
		{
			// The root is only created when none has the GUIRoot tag; otherwise the existing one
			// is used, as its camera is looked up by tag.
			goRoot = Instantiate(goRoot) as GameObject;
		}
		else
		{
			goRoot = GameObject.FindGameObjectWithTag("GUIRoot");
		}
		
		// The GUI root is kept across scene loads so menus share one camera and root.
		DontDestroyOnLoad(goRoot);
		
		//Recuperation de la camera de l'UIRoot
		camCameraGui = GameObject.FindGameObjectWithTag("GUICamera").camera;
		scrptRoot = goRoot.GetComponent<UIRoot>();
	}
	
	//Creation des atlas pour les polices, et sprites
	protected void CreateAtlases(UIRoot _scrptRoot)
	{
		scrptAtlasSwitcher = _scrptRoot.scrptAtlas.GetComponent<TWEAK_AtlasSwitcher>();
		scrptAtlasSwitcher.CreateAtlas();
		
		scrptFontSwitcher = _scrptRoot.scrptFont.GetComponent<TWEAK_AtlasSwitcher>();
		scrptFontSwitcher.CreateAtlas();

		scrptFont2Switcher = _scrptRoot.scrptFont2.GetComponent<TWEAK_AtlasSwitcher>();
		scrptFont2Switcher.CreateAtlas();
	}

	//Appelé lors du changement de résolution
	public virtual void ResolutionChanged()
	{
		// Switchers are fetched lazily in case a resolution change comes before CreateAtlases.
		if(scrptAtlasSwitcher == null)
		{
			scrptAtlasSwitcher = scrptRoot.scrptAtlas.GetComponent<TWEAK_AtlasSwitcher>();
		}
		scrptAtlasSwitcher.CreateAtlas();

		if(scrptFontSwitcher == null)
		{
			scrptFontSwitcher = scrptRoot.scrptFont.GetComponent<TWEAK_AtlasSwitcher>();
		}
		scrptFontSwitcher.CreateAtlas();

		if(scrptFont2Switcher == null)
		{
			scrptFont2Switcher = scrptRoot.scrptFont2.GetComponent<TWEAK_AtlasSwitcher>();
		}
		scrptFont2Switcher.CreateAtlas();
	}
	
	//Appelé pour faire un fadeout
	public void FadeToBlack(float _fDurationStay, float _fDurationOut)
	{
		// Each fade creates its own instance from the prefab.
		TWEAK_FadeToBlack tmpFade = Instantiate(scrptFadeToBlackPrefab) as TWEAK_FadeToBlack;
		tmpFade.FadeOut(_fDurationStay, _fDurationOut);
	}
	
	//Appelé pour faire un fade to black complet
	public void FadeToBlack(float _fDurationIn, float _fDurationStay, float _fDurationOut)
	{
		TWEAK_FadeToBlack tmpFade = Instantiate(scrptFadeToBlackPrefab) as TWEAK_FadeToBlack;
		tmpFade.Fade(_fDurationIn, _fDurationStay, _fDurationOut);
	}
}
