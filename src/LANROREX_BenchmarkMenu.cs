using UnityEngine;

public class LANROREX_BenchmarkMenu : LANROREX_BaseMenu 
{
	
	//GUi loading prefab
	private GUI_Loading scrptGUILoading;
	public GUI_Loading scrptGUILoadingPrefab;
	//Benchmark de la scène et sa caméra
	public LANROREX_Benchmark scrptBenchmark;
	public Camera camBenchmark;
	
	/// <summary>
	/// The UI root and camera must exist before atlases are built, and the loading GUI needs the
	/// camera to size itself to the screen.
	/// </summary>
	public void Start()
	{
		//Création des UIRoot
		CreateUICamera();
		
		//Création des atlases de police et de sprite
		CreateAtlases(scrptRoot);
		
		//Creation du GUIHandler
		scrptGUILoading = scrptGUILoadingPrefab.CreateGUI(scrptGUILoading) as GUI_Loading;
		//Le GUIHandler à besoin de la taille de l'écran donc on l'initialise.
		scrptGUILoading.InitGUI(camCameraGui, false, 0, scrptRoot);
		//Le niveau à charger est lancé au retour du benchmark
		scrptBenchmark.StartBenchmark(OnBenchmarkEnded, camBenchmark);
	}

	void OnBenchmarkEnded(bool _bEnded)
	{
		Application.LoadLevel(PlayerPrefs.GetString("LevelToLoad", "Level1"));
	}
}
