/*
 * Allows an advert once every numberOfCallBetweenAds checks, keeping the running count of checks
 * in EncryptedPlayerPrefs so it carries across sessions.
 */
using UnityEngine;

public class FrequencyAdvertisingHandler : AdvertisingHandler 
{
    public int numberOfCallBetweenAds;
    
    public override bool CanDisplayAd()
    {
        bool canDisplayAd = false;
        
        int numberOfCall = EncryptedPlayerPrefs.GetInt("number_of_call", 0);
        ++numberOfCall;
        
        // With numberOfCallBetweenAds at 3, checks store 1, then 2, then the third allows the
        // advert and resets the count to 0.
        if(numberOfCall >= numberOfCallBetweenAds)
        {
            canDisplayAd = true;
            EncryptedPlayerPrefs.SetInt("number_of_call", 0);
        }
        else
        {
            EncryptedPlayerPrefs.SetInt("number_of_call", numberOfCall);
        }
        
        return canDisplayAd;
    }
	
	public override void AdDisplayed()
	{
	}
}
