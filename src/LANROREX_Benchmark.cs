using UnityEngine;
using System.Collections;

/// <summary>
/// Measures FPS on the first run and raises view distance by steps while FPS stays above 52; the
/// chosen level is saved and reused later.
/// </summary>
public class LANROREX_Benchmark : MonoBehaviour
{
	public GUIText text;

	private	float fAccum = 0;
	private float fTimeleft;
	public float fUpdateInterval;
	public float fRestInterval;
	private float fFPS;
	private int iFrames = 0;
	
	public Transform trsfBenchmarkObjs;
	public Transform[] trsfHighObjs;
	public Transform[] trsfMediumObjs;
	
	public float[] tLayersCullDistancesLow;
	
	public bool bSetFogDistance;

	int iQuality;
	bool bMaxQualityReached;
	delegate void FState();
	FState StateMethod;
	
	//0 for medium 1 for high
	enum eCullingDistanceMode
	{
		Medium,
		High
	}
	float[] tCurLayersCullDistances;
	int iCurLayerDistance;

	//Permet de rappeler la méthode intégrant ce composant
	Delegates.FunctionCallBackBenchmark fctDelegate;

	Camera camCamera;

	bool bIsPredefinedBench;
	
	public void StartBenchmark(Delegates.FunctionCallBackBenchmark _fctDelegate, Camera _camCamera)
	{
		//Demarrage du banchmark
		if(Application.platform != RuntimePlatform.Android &&
	   	Application.platform != RuntimePlatform.IPhonePlayer)
		{
			Application.targetFrameRate = 60;
		}
		else
		{
			Application.targetFrameRate = 60;
			QualitySettings.vSyncCount = 0;
		}

		//Recuperation du dernier framerate sauvegardé
		int iBenchmark = PlayerPrefs.GetInt("iQuality", -1);

		//Récupération du delegé
		fctDelegate = _fctDelegate;

		//Récupération
		camCamera = _camCamera;

		if(fctDelegate == null)
		{
			Debug.LogError("Call back non passée en lien dans le startbenchmark");
		}

		if(camCamera == null)
		{
			Debug.LogError("Caméra non passée en lien dans le startbenchmark");
		}

		//Cull distances des layers
		tCurLayersCullDistances = new float[32];
		// tLayersCullDistancesLow must hold at least 32 entries, one for each Unity layer.
		for(int i=0; i<32; ++i)
		{
			tCurLayersCullDistances[i] = tLayersCullDistancesLow[i];
		}
		
		//Test si premier bench pour lancer le bench automatique ou prédefinie
		if(iBenchmark == -1)
		{
			// The first run waits one second before measuring so loading frames are not counted.
			StartCoroutine(DelayedEnterBenchmark());
		}
		else
		{
			bIsPredefinedBench = true;
			PreDefinedBenchmark(iBenchmark);
		}
	}

	IEnumerator DelayedEnterBenchmark()
	{
		yield return new WaitForSeconds(1);
		StateMethod = new FState(EnterBenchmark);
	}
	
	void IncreaseQuality(int _iQuality, bool _bIncrease)
	{
		switch(_iQuality)
		{
			
			case 4:
				if(_bIncrease)
				{
					// Levels 2 to 4 set 140, 150 and 160 when going up, and 10 less otherwise;
					// level 4 ends the climb.
					SetCullingDistance(160);
				}
				else
				{	
					SetCullingDistance(150);
				}
				bMaxQualityReached = true;
				break;
			case 3:
				//On se prepare pour le dernier niveau
				if(_bIncrease)
				{
					SetCullingDistance(150);
				}
				else
				{
					SetCullingDistance(140);
				}
				break;
			case 2:
				//On se prepare pour l'avant dernier niveau
				if(_bIncrease)
				{
					SetCullingDistance(140);
				}
				else
				{
					SetCullingDistance(130);
				}
				break;
			case 1:
				SetCullingDistance(130);
			break;
			default:
				break;
		}
	}
	
	void SetCullingDistance(int _iDistance)
	{
		// A level loaded from a previous run leaves the camera alone; only fog follows.
		if(!bIsPredefinedBench)
		{
			//Camera
			camCamera.far = _iDistance;

			//Culling des prefabs
			int iTmpDif = _iDistance - iCurLayerDistance;
			iCurLayerDistance = _iDistance;
			for(int i=0; i<32; ++i)
			{
				tCurLayersCullDistances[i] += iTmpDif;
			}

			camCamera.layerCullDistances = tCurLayersCullDistances;
		}

		//Brume
		if(bSetFogDistance)
		{
			// Fog runs from 20 to 5 units short of the view distance, e.g. 115 to 130 at 135.
			RenderSettings.fogStartDistance = _iDistance - 20;
			RenderSettings.fogEndDistance = _iDistance - 5;
		}
	}

	void PreDefinedBenchmark(int _iQuality)
	{
		// Replays every step up to the saved level so the fog matches what the benchmark reached.
		for(int i=1; i<= _iQuality; ++i)
		{
			IncreaseQuality(i, true);
		}
				
		iQuality = _iQuality;

		EndBenchmark();
	}
	
	void ActivateObjsClass(int _iTypes, bool _b)
	{
		Transform[] trsfObjs = null;
		switch(_iTypes)
		{
			case 0:
				trsfObjs = trsfHighObjs;
				break;
			case 1:
				trsfObjs = trsfMediumObjs;
				break;
			default:
				break;
		}
		if(trsfObjs != null)
		{
			foreach(Transform trsfObj in trsfObjs)
			{
				trsfObj.gameObject.SetActiveRecursively(_b);
			}
		}
		else
		{
			Debug.LogError("Les groupe d'objets medium ou high n'ont pas été attribué dans l'inspector");
		}
	}
	
	void ComputeFPS()
	{
		fFPS = fAccum / iFrames;
		fTimeleft = fUpdateInterval + fRestInterval;
		
		fAccum = 0;
		iFrames = 0; 	
	}
	
	void Awake()
	{
		StateMethod = new FState(EnterIdle);
	}
	
	void Update()
	{
		StateMethod();
	}
	
	void EnterIdle()
	{
		StateMethod = new FState(Idle);
	}
	
	void Idle()
	{
	}
	
	void EnterBenchmark()
	{
		iQuality = 1;
		bMaxQualityReached = false;
		
		//Re-init de l'interval pour avantager les premières FPS calcul
		fTimeleft = fUpdateInterval + fRestInterval; 
		
		StateMethod = new FState(Benchmark);
	}
	
	void Benchmark()
	{
		// The level is saved each frame, so a crash during the test keeps the last level tried.
		PlayerPrefs.SetInt("iQuality", iQuality);
		
		fTimeleft -= Time.deltaTime;
		// Frames in the first fRestInterval seconds are skipped; only the final fUpdateInterval
		// seconds are averaged.
		if(fTimeleft < fUpdateInterval)
		{
			// Each frame adds its instantaneous FPS; the average is taken in ComputeFPS.
			fAccum += Time.timeScale / Time.deltaTime;
			iFrames++;
			if(fTimeleft <= 0)
			{
				ComputeFPS();
				
				if(fFPS > 52)
				{
					//Plus de palier on se barre
					if(bMaxQualityReached)
					{
						EndBenchmark();
					}
					else
					{
						//Next test
						iQuality++;
						IncreaseQuality(iQuality, true);
					}
				}
				else
				{
					bMaxQualityReached = true;
					if(iQuality == 1)
					{
						EndBenchmark();
					}
					else
					{
						// The level that failed is dropped back by one; EndBenchmark applies its
						// distance.
						iQuality--;
						EndBenchmark();
					}
				}
			}
		}
	}
	
	void EndBenchmark()
	{	
		PlayerPrefs.SetInt("iQuality", iQuality);
		
		//Appel du delegé
		fctDelegate(true);
		
		// Ends at the distance of the level kept, which a failed level's step went past.
		IncreaseQuality(iQuality, true);
		//Destroy object benchmark
		Destroy(gameObject.GetComponent<LANROREX_Benchmark>());
	}
}
