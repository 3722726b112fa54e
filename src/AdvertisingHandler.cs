/*
 * Default advert rule: always allows an advert and ignores its display.
 */
using UnityEngine;

public class AdvertisingHandler : MonoBehaviour
{
    public virtual bool CanDisplayAd()
    {
		return true;
    }
	
	public virtual void AdDisplayed()
	{
	}
}
