/*
 * Runs one game session as a state machine: StateMethod holds either an Enter method, which sets
 * up a phase and then swaps itself for that phase's per-frame method, or the per-frame method
 * itself, and Update calls it every frame. Play runs go Preloading, Idle, then Tutorial or Intro,
 * Play, LooseAnimation and EndGame. Most external calls only assign an Enter method, so setup runs
 * on the next Update. In Play, coins, nonos and distance feed the HUD score, and at game end an
 * advert may show before the end menu.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class LANROREX_GameManager : IgnoreTimeScale
{
		/// <summary>
		/// Public mirror of the current phase, set by each Enter method except EnterIdle.
		/// </summary>
		public AdditionnalCollection.eGameState state;
	
		public float	fIntroDuration;
	
		public TWEAK_Sound													scrptSound;
	
		/// <summary>
		/// Indexed 0 to 4 by AddBonus, so it needs at least five names.
		/// </summary>
		public string[]														sBonusSoundNames;
	
		public float														fPreLoadingTimeBetweenSwitchPooledGroup;
		
		public GameObject													goPlayerToInstantiate;
	
		private LANROREX_Tutorial												scrptTutorial;
		
		private	GameObject													goPlayer;
		private AI_Player													scrptPlayer;
		private LANROREX_VariableStore											scrptVariableStore;
		private LANROREX_BlockPlacer												scrptBlockPlacer;
		
		/// <summary>
		/// Assigned an Enter method or a per-frame method, and called every Update, so it must be
		/// set before the first Update, which Start does.
		/// </summary>
		private LANROREX_GameManager.FState										StateMethod;
		
		private float														fIntroTimer;					
		
		private float														fPreLoadingTimer;
		
		private LANROREX_InGameMenu												scrptInGameMenu;
		private LANROREX_DataManager												scrptDataManager;
		
		private float														fTimerDelayedRestart;
		
		private int															iNbCoins;
		private int															iTotalDistance;
		private int															iScore;
		private int															iNbNonos;
		private int															iNbUsedBoost;
	
		/// <summary>
		/// Shadow values for the coin total, kept in step by AddBonus and read by its consistency
		/// check.
		/// </summary>
		private float														fCoinsThird;
		private float														fCoinsTwoThirds;
		private float														fNonosThird;
		private float														fNonosTwoThirds;
	
		/// <summary>
		/// Either 1 or 2, chosen in ReInitGameValues from whether the matching doubling boost is
		/// owned.
		/// </summary>
		private int															iCoinsBoostMultiplier;
		private int															iNonosBoostMultiplier;
	
		private float														fLastBonusTimeTaken;
		private int															iCurBonusSoundIndice;
		
		private delegate void FState();
		
		private AdvertisingManager											scrptAdvertisingManager;
		

	#region callbacks

		void Start()
		{
			scrptVariableStore			= LANROREX_StaticFunctions.GetVariableStore();
			scrptDataManager			= LANROREX_StaticFunctions.GetDataManager();
			
			scrptAdvertisingManager		= LANROREX_StaticFunctions.GetAdvertisingManager();
			
			scrptAdvertisingManager.noAdAvailableFound	+= ShowEndGUI;
			
			scrptAdvertisingManager.InitVungle();
			
			scrptInGameMenu				= scrptVariableStore.scrptInGameMenu;
			scrptBlockPlacer			= scrptVariableStore.scrptBlockPlacer;

			// Called at once so PreLoading is in place before the first Update.
			StateMethod = EnterPreLoading;
			StateMethod();
		}
		
		void PreLoadingEnded()
		{
			scrptInGameMenu.GameIsReady();
			scrptVariableStore.scrptCamera.PreLoadingEnded();

			StateMethod = EnterIdle;
			StateMethod();
		}

		public void BoostSelected()
		{
			// Cancels a pending DelayedCleanBlockPlacer from a previous end screen before the new
			// run starts.
			StopAllCoroutines();
			
			// The player and camera target are created only on the first selection and reused on
			// later runs.
			if( goPlayer == null )
			{
				scrptVariableStore	= LANROREX_StaticFunctions.GetVariableStore();
				
				CreatePlayer();
			
				SetupCamera();
			}
			
			// The Enter method is only assigned here and runs on the next Update.
			if( !GetNeedTutorial() )
			{
				StateMethod = EnterIntro;
			}
			else
			{
				StateMethod = EnterTutorial;
			}
		}
		
		public int GetTotalDistance()
		{
			return iTotalDistance;
		}
		
		private bool GetNeedTutorial()
		{
			// Defaults to 0 when the key was never stored, so the tutorial runs only after
			// something stores 1; this code only ever stores 0.
			return PlayerPrefs.GetInt( "bNeedTutorial", 0 ) == 1;
		}

		private void	SetNeedTutorial( int _iTutorial )
		{
			PlayerPrefs.SetInt( "bNeedTutorial", _iTutorial );
		}

		private void SetupCamera()
		{
			scrptVariableStore.scrptCamera.SetTarget( goPlayer.transform );
		}

		private void CreatePlayer()
		{
			goPlayer	= Instantiate( goPlayerToInstantiate ) as GameObject;
			scrptPlayer = goPlayer.GetComponent<AI_Player>();

			scrptVariableStore.scrptPlayer = scrptPlayer;

			scrptPlayer.InitPlayer();
		}
	
		public void PlayerEnterLooseAnimation()
		{
			scrptInGameMenu.HideButtonPause();

			StateMethod = EnterLooseAnimation;
		}

		public void PlayerEnterPlay()
		{
			scrptInGameMenu.ShowButtonPause();

			StateMethod = EnterPlay;
		}

		public void PlayerLoose()
		{
			StateMethod = EnterEndGame;
		}

		public void StopPlayer()
		{
			scrptPlayer.StopPlayerForRestart();
		}

		public void ClearForRestart()
		{
			scrptDataManager.DeleteAllBoost();

			// Freezes scaled time until EnterTutorial or EnterIntro sets it back to 1.
			Time.timeScale = 0;
		}

		public void TutorialEnded()
		{
			SetNeedTutorial( 0 );
 
			scrptInGameMenu.TutorialEnded();

			// Invoke uses scaled time, so the one-second delay stops while timeScale is 0.
			Invoke( "DelayedTutorialEnd", 1 );
		}
				
		void DelayedTutorialEnd()
		{
			scrptPlayer.SetDriven( false );
			
			StateMethod = EnterIntro;
		}

		private void UpdateHud()
		{
			// The score uses the distance from the previous frame, because iTotalDistance is
			// refreshed after it.
			scrptInGameMenu.SetScore( ComputeScore() );
			
			iTotalDistance = Mathf.FloorToInt( scrptPlayer.GetTotalDistance() );
			
			scrptInGameMenu.SetTotalDistance( iTotalDistance );
		}

		public void AddBonus( AI_Bonus _scrptBonus )
		{
			switch( _scrptBonus.bonusType )
			{
			case AdditionnalCollection.eBonusType.Coins:
				
				// Pickups less than 0.2 s apart step through the sound list; for example, three
				// coins 0.1 s apart play indices 0, 1, 2, and a gap of 0.2 s or more goes back to
				// 0.
				if( Time.time - fLastBonusTimeTaken < .2f )
				{
					iCurBonusSoundIndice	= Mathf.Clamp( iCurBonusSoundIndice + 1, 0, 4 );
					
				}
				else
				{
					iCurBonusSoundIndice	= 0;
				}
				
				fLastBonusTimeTaken			= Time.time;
				scrptSound.PlaySound( sBonusSoundNames[iCurBonusSoundIndice], 0.3f );

				// fCoinsThird + fCoinsTwoThirds always equals iNbCoins after an update. If the counter
				// differs from this shadow by more than 1, the count restarts at 0.
				if( Mathf.Abs( iNbCoins - ( fCoinsThird + fCoinsTwoThirds ) ) > 1 )
				{
					iNbCoins		= 0;	
				}
				
				// Each pickup adds at most 2: a value of 1 with the doubling boost adds 2, and a
				// value of 3 also adds only 2.
				iNbCoins				+= Mathf.Clamp( _scrptBonus.iBonusValue * iCoinsBoostMultiplier, 0, 2 );
				
				fCoinsThird				= iNbCoins / 3.0f;
				fCoinsTwoThirds			= 2.0f * ( iNbCoins / 3.0f );

				scrptInGameMenu.SetCoinsAmount( iNbCoins );
				break;
			case AdditionnalCollection.eBonusType.Nonos:
				scrptSound.PlaySound( "gamePlay_nonos", 0.3f );

				// Same shadow check as for coins, using fNonosThird + fNonosTwoThirds.
				if( Mathf.Abs( iNbNonos - ( fNonosThird + fNonosTwoThirds ) ) > 1 )
				{
					iNbNonos		= 0;	
				}
				
				iNbNonos				+= Mathf.Clamp( _scrptBonus.iBonusValue * iNonosBoostMultiplier, 0, 2 );
				
				fNonosThird			= iNbNonos / 3.0f;
				fNonosTwoThirds		= 2.0f * ( iNbNonos / 3.0f );
				break;
				
				default:
				break;
			}
		}
	
		private int	ComputeScore()
		{
			// For example 10 coins, 5 nonos and 300 distance give 9 + 5.5 + 28.5 = 43.
			iScore = Mathf.FloorToInt( 
				iNbCoins * 0.9f +
				iNbNonos * 1.1f +
				iTotalDistance * 0.95f / 10.0f
			);
			
			return iScore;
		}
		
		public void BoostUsed()
		{
			iNbUsedBoost++;
		}
	
		
		private void ReInitGameValues()
		{
			// Reads the owned boosts at the start of each run; ShowEndGUI deletes them all
			// afterwards.
			iCoinsBoostMultiplier	= ( scrptDataManager.GetBoost( AdditionnalCollection.eBoostType.BillzX2 ) == null ) ? 1 : 2;
			iNonosBoostMultiplier	= ( scrptDataManager.GetBoost( AdditionnalCollection.eBoostType.NoNosX2 ) == null ) ? 1 : 2;
			
			iNbNonos				= 0;
			iNbCoins				= 0;
			
			fCoinsThird				= 0;
			fCoinsTwoThirds			= 0;
			
			iTotalDistance 			= 0;
			iScore					= 0;
			iNbUsedBoost			= 0;
		}

		public void SetPause( bool _b )
		{
			if( _b )
			{
				StateMethod = EnterPause;
			}
			else
			{	
                StateMethod = EnterPlay;
			}
			
			// Called at once, so pausing or resuming takes effect within this call rather than on
			// the next Update.
			StateMethod();
		}

		void Update()
		{
			UpdateRealTimeDelta();
			
			StateMethod();
		}
		
		void EnterPreLoading()
		{
			state			= AdditionnalCollection.eGameState.Preloading;
			
			// Two seconds plus one switch interval per group of ten pooled objects; for example,
			// 40 objects with a 0.5 s interval give 4 × 0.5 + 2 = 4 seconds.
			fPreLoadingTimer	= scrptVariableStore.scrptPoolManager.GetNbObjectToPool() / 10 * fPreLoadingTimeBetweenSwitchPooledGroup + 2;
			
			// In the editor the wait is cut to 0.1 s.
			if( Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor )
			{
				fPreLoadingTimer = 0.1f;	
			}
			
			scrptVariableStore.scrptCamera.PreLoading( scrptVariableStore.scrptPoolManager.GetNbObjectToPool() / 10, 60f, fPreLoadingTimeBetweenSwitchPooledGroup );
			
			StateMethod = PreLoading;
		}

		private void PreLoading()
		{
			// Scaled deltaTime, so the countdown stops while timeScale is 0.
			fPreLoadingTimer -= Time.deltaTime;

			if( fPreLoadingTimer < 0 )
			{
				PreLoadingEnded();
			}
		}

		void EnterTutorial()
		{
			ReInitGameValues();
			
			state			= AdditionnalCollection.eGameState.Tutorial;
			Time.timeScale  = 1;
			
			scrptTutorial = scrptVariableStore.scrptTutorial;
			
			scrptTutorial.InitTutorial();
			
			scrptInGameMenu.ReInitHudValues();
			scrptInGameMenu.TutorialStarted();

			// The tutorial spawns at a separate spawner and starts the player at once, with no
			// intro countdown.
			scrptPlayer.ReInitPlayer( "SpawnerTutorial" );
			scrptVariableStore.scrptCamera.ReInitCamera();

			scrptPlayer.StartGame();

			StateMethod		= Tutorial;
		}
		
		void Tutorial()
		{
			
		}

		void EnterIntro()
		{
			ReInitGameValues();
			
			state 			= AdditionnalCollection.eGameState.Intro;
			Time.timeScale  = 1;

			scrptInGameMenu.ReInitHudValues();
			scrptInGameMenu.GameStarted();	
			
			scrptBlockPlacer = scrptVariableStore.scrptBlockPlacer;
			scrptBlockPlacer.ReInitBlockPlacer();

			scrptPlayer.ReInitPlayer( "Spawner" );
			scrptPlayer.PrepareMeshForIntro();
			scrptVariableStore.scrptCamera.ReInitCamera();

			fIntroTimer		= fIntroDuration;

			StateMethod		= Intro;
		}
		
		/// <summary>
		/// Counts down scaled time, then starts the player and moves to Play on the next Update.
		/// </summary>
		void Intro()
		{
			fIntroTimer -= Time.deltaTime;
			
			if( fIntroTimer <= 0 )
			{
				scrptPlayer.StartGame();
				
				StateMethod 	= EnterPlay;
			}
		}
		
		void EnterIdle()
		{
			StateMethod = Idle;
		}
		
		void Idle() 
		{
			
		}

		void EnterLooseAnimation()
		{
			state = AdditionnalCollection.eGameState.LooseAnimation;
			Time.timeScale = 1;
			
			StateMethod = LooseAnimation;
		}
		
		void LooseAnimation()
		{
			
		}
		
		void EnterEndGame()
		{
			state = AdditionnalCollection.eGameState.EndGame;
			
			StateMethod = EndGame;
			
			// StateMethod is set before the advert check, so Update keeps calling the empty
			// EndGame while the advert or end menu is up.
			if( scrptAdvertisingManager.HaveToDisplayAd( AdvertisingManager.AdvertControl.BY_FREQUENCY ) )
			{
				ShowAdvert();
			}
			else
			{
				ShowEndGUI();
			}
		}
		
		void ShowAdvert()
		{
			// Unsubscribed when the end menu shows, after a view or no advert, so each ad shows it once.
			VungleAndroidManager.onVungleViewEvent += AdDisplayedAndroid;
			
			scrptAdvertisingManager.DisplayAd();
		}
		
		void ShowEndGUI()
		{
			// Removing a handler that is not subscribed does nothing, so this also works when no
			// advert was shown.
			VungleAndroidManager.onVungleViewEvent -= AdDisplayedAndroid;
			
			// The block placer is cleaned two seconds later through a coroutine, which
			// BoostSelected can cancel if a new run starts first.
			StartCoroutine( DelayedCleanBlockPlacer() );
				
			// iScore is the last value ComputeScore produced during Play.
			scrptInGameMenu.ShowMenuEnd( iNbCoins, iTotalDistance, iScore, iNbNonos, iNbUsedBoost );
			
			scrptDataManager.DeleteAllBoost();
		}
		
		void AdDisplayedAndroid( double watched, double length )
		{
			VungleAndroidManager.onVungleViewEvent -= AdDisplayedAndroid;

			ShowEndGUI();
		}
		
		void EndGame()
		{

		}

		void EnterPlay() 
		{
			state 			= AdditionnalCollection.eGameState.Play;
			StateMethod 	= Play;
		}
		
		void Play()
		{
			// Refreshes score and distance on the HUD every frame of play.
			UpdateHud();
		}
		
		void EnterPause() 
		{
			state 			= AdditionnalCollection.eGameState.Pause;
			StateMethod 	= Pause;
		}
		
		void Pause()
		{
			
		}

		IEnumerator DelayedCleanBlockPlacer()
		{
			yield return new WaitForSeconds( 2 );
			
			scrptBlockPlacer.CleanBlockPlacer();
		}
	#endregion
}
