/*
 * Posts a feed dialog through the Android Facebook plugin and reports the outcome on
 * evtFacebookShare. A share first makes sure a session exists, subscribing to the login events,
 * then on login swaps those handlers for the four dialog handlers; each handler removes every
 * handler of its own stage, so repeated shares do not stack subscriptions. Listeners receive
 * "error" for a failed login or dialog, "uncomplete" when the dialog completes without a URL or
 * does not complete, and the URL otherwise.
 */
using UnityEngine;
using AdditionnalCollection;
using System.Collections.Generic;

public class LANROREX_ShareManager : MonoBehaviour
{
	// Attrbutes
	public event EventHandlerString evtFacebookShare;
	
	#region Members	
	#endregion
	
	#region Variables
	/// <summary>
	/// Text kept between the share request and the login callback that builds the post.
	/// </summary>
	string sShareText;
	#endregion
	
	#region Externals
	#endregion
	
  #region Accessors
  #endregion
	
	
	#region Events
	void Start () 
	{
	}
	
	void OnDisable () 
	{	
	}
  #endregion

  #region Functions
	public void FacebookShare(string _sShareText)
	{
		Resources.UnloadUnusedAssets();
		sShareText = _sShareText;
		FacebookAndroid.init();
        // With a valid session the handlers are still subscribed and OnEventFacebookLogin is
        // called directly, which removes them again at once.
        if(FacebookAndroid.isSessionValid())
		{
			FacebookManager.sessionOpenedEvent += OnEventFacebookLogin;
        	FacebookManager.loginFailedEvent += OnEventFacebookLoginFailed;
			OnEventFacebookLogin();
		}
		else
		{
			FacebookManager.sessionOpenedEvent += OnEventFacebookLogin;
        	FacebookManager.loginFailedEvent += OnEventFacebookLoginFailed;
        	// Without a session, login asks for the user_games_activity read permission and the
        	// result arrives through sessionOpenedEvent or loginFailedEvent.
        	string[] permissions = new string[] { "user_games_activity" };
        	FacebookAndroid.loginWithReadPermissions(permissions);
		}
	}
	
	public void OnEventFacebookLoginFailed(string error) {
		FacebookManager.sessionOpenedEvent -= OnEventFacebookLogin;
        FacebookManager.loginFailedEvent -= OnEventFacebookLoginFailed;
		if(evtFacebookShare != null)
			evtFacebookShare("error");
    }
	
    private void OnEventFacebookLogin()
	{
		FacebookManager.sessionOpenedEvent -= OnEventFacebookLogin;
        FacebookManager.loginFailedEvent -= OnEventFacebookLoginFailed;
		
		FacebookManager.dialogCompletedEvent += OnPostCompleted;
        FacebookManager.dialogFailedEvent += OnDialogFailed;
        FacebookManager.dialogDidNotCompleteEvent += OnDialogDidNotComplete;
        FacebookManager.dialogCompletedWithUrlEvent += OnPostCompletedWithUrl;
		
		Dictionary<string,string> postDictionary = new Dictionary<string,string>();		
		
        postDictionary.Add("link", "http://www.game-site.example");
        // The share text becomes the post's name field, and the caption is left empty.
        postDictionary.Add("name", sShareText);
        postDictionary.Add("picture", "http://www.game-site.example/assets/header/header_logo.png");
        postDictionary.Add("caption", string.Empty);
		
		FacebookAndroid.showDialog("stream.publish", postDictionary);
    }

    private void OnPostCompleted()
	{
		FacebookManager.dialogCompletedEvent -= OnPostCompleted;
	    FacebookManager.dialogFailedEvent -= OnDialogFailed;
	    FacebookManager.dialogDidNotCompleteEvent -= OnDialogDidNotComplete;
		FacebookManager.dialogCompletedWithUrlEvent -= OnPostCompletedWithUrl;

		if(evtFacebookShare != null)
			evtFacebookShare("uncomplete");
    }

    private void OnPostCompletedWithUrl(string url)
	{
		FacebookManager.dialogCompletedEvent -= OnPostCompleted;
	    FacebookManager.dialogFailedEvent -= OnDialogFailed;
	    FacebookManager.dialogDidNotCompleteEvent -= OnDialogDidNotComplete;
		FacebookManager.dialogCompletedWithUrlEvent -= OnPostCompletedWithUrl;
		
		FacebookManager.dialogCompletedWithUrlEvent -= OnPostCompletedWithUrl;
		
		if(evtFacebookShare != null)
			evtFacebookShare(url);
    }

    private void OnDialogFailed(string error)
	{
		FacebookManager.dialogCompletedEvent -= OnPostCompleted;
	    FacebookManager.dialogFailedEvent -= OnDialogFailed;
	    FacebookManager.dialogDidNotCompleteEvent -= OnDialogDidNotComplete;
		FacebookManager.dialogCompletedWithUrlEvent -= OnPostCompletedWithUrl;
		
		if(evtFacebookShare != null)
			evtFacebookShare("error");
    }

    private void OnDialogDidNotComplete()
	{
		// Logs out before reporting, so the next share goes through login again.
		FacebookAndroid.logout();
		FacebookManager.dialogCompletedEvent -= OnPostCompleted;
	    FacebookManager.dialogFailedEvent -= OnDialogFailed;
	    FacebookManager.dialogDidNotCompleteEvent -= OnDialogDidNotComplete;
		FacebookManager.dialogCompletedWithUrlEvent -= OnPostCompletedWithUrl;

		if(evtFacebookShare != null)
			evtFacebookShare("uncomplete");

    }
  #endregion
}
