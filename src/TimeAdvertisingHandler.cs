/*
 * Allows an advert once secondsBetweenAds have passed since the last one, whose display time is
 * stored as a file time.
 */
using System;
using UnityEngine;

public class TimeAdvertisingHandler : AdvertisingHandler 
{
    public float secondsBetweenAds;
    
    public override bool CanDisplayAd()
    {
        bool canDisplayAd = false;
        
        if(SecondsSinceLastAd() >= secondsBetweenAds)
        {
            canDisplayAd = true;
        }
        
        return canDisplayAd;
    }
	
	public override void AdDisplayed()
	{
		EncryptedPlayerPrefs.SetString("time_of_the_last_ad", DateTime.Now.ToFileTime().ToString());
	}
    
    //Units in seconds
    float SecondsSinceLastAd()
    {
        // With nothing stored, the 0 default makes the gap huge, so the first check passes.
        long timeOfTheLastAd = long.Parse(EncryptedPlayerPrefs.GetString("time_of_the_last_ad", "0"));
        long actualTime = DateTime.Now.ToFileTime();
        
        long dif = actualTime - timeOfTheLastAd;
        
        // Integer division drops any fraction, so the result is whole seconds.
        float sec = dif / 10000000; //In C#, Ticks are equal to 100 nano seconds
        
        return sec;
    }
}
