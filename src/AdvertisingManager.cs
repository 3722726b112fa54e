using System;
using UnityEngine;
using System.Collections;

public class AdvertisingManager : MonoBehaviour 
{
	
	public enum AdvertControl{BY_TIME, BY_FREQUENCY}
	
	public event AdditionnalCollection.SimpleAction noAdAvailableFound;
	
	public string androidAppID;
	public string iosAppID;
	
	public string androidWallID;
	public string iosWallID;
	String smartwallURL = "http://smartwall.misterbell.com/index.php?page=index&siteid=";
	
	bool bHasBeenInitialized;
	
	bool bIsTryingToDisplayAVideo;
	
	AdvertisingHandler[] advertisingHandlers;
	
	void Start()
	{
		Init();
	}
	
	void Init()
	{
		bHasBeenInitialized = false;
		
		advertisingHandlers = GetComponents<AdvertisingHandler>();
	}
	
	public void InitVungle()
	{
		// Only the Android app ID is passed to Vungle; iosAppID is never read here.
		VungleAndroid.init(androidAppID);
		bHasBeenInitialized = true;
	}
	
	public void DisplayAd()
	{
		if(!bHasBeenInitialized)
		{
			InitVungle();
		}
		
		// Only one wait loop runs at once; further calls during a wait are ignored.
		if(!bIsTryingToDisplayAVideo)
		{
			StartCoroutine(TryToDisplayAd());
		}
	}
	
	IEnumerator TryToDisplayAd()
	{
		bool isVideoReady = false;
		
		float waitedTime = 0;
		
		bIsTryingToDisplayAVideo = true;
		
		do
		{
			isVideoReady = VungleAndroid.isVideoAvailable();
			// Waits up to 10 seconds of scaled game time, checking once per frame; when none is
			// ready, noAdAvailableFound is raised if it has listeners.
			waitedTime += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}while(!isVideoReady && waitedTime < 10); // the video won't be displayed if there is no available video after 10sec
		
		if(isVideoReady)
		{
			// Every handler hears of the advert, so the time rule can record it.
			foreach(AdvertisingHandler advertisingHandler in advertisingHandlers)
			{
				advertisingHandler.AdDisplayed();
			}
			VungleAndroid.displayAdvert();
		}
		else if(noAdAvailableFound != null) 
		{
			noAdAvailableFound();
		}
		
		bIsTryingToDisplayAVideo = false;
	}
	
	// test if it have to display the ad depending to the type of advert control
	public bool HaveToDisplayAd(AdvertControl _advertControl)
	{	
		// The enum value is used as an index into the handlers on this object, so their component
		// order must match BY_TIME then BY_FREQUENCY.
		int advertControlIndex = (int)_advertControl;
		
		return advertisingHandlers[advertControlIndex].CanDisplayAd();
	}
	
	public void DisplaySmartWall()
	{
		Application.OpenURL(smartwallURL + androidWallID);
	}
}
