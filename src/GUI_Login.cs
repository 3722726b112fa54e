/*
 * Signs in through the network manager, and Wait(true) stays on until the reply reaches
 * OnSignInResponse. Success raises evtSignedIn, and failure shows the text from GetErrorMessage, a
 * helper the sign-up and boost screens also use. Skip puts the network manager into
 * unauthenticated play before raising its event.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// Sign-in screen: sign in through the network manager, skip (offline mode), register or go back.
/// </summary>
public class GUI_Login : GUI_Base
{
    public event ButtonHandler evtSignedIn;
    public event ButtonHandler evtBtnSkipCliked;
    public event ButtonHandler evtBtnRegisterCliked;
    public event ButtonHandler evtBtnGoBackCliked;

    public UIInput inputLogin;
    public UIInput inputPassword;
    public UILabel lblError;

    protected override void GuiShown()
    {
        base.GuiShown();
        lblError.text = string.Empty;
    }

    public void OnBtnSignInClicked()
    {
        lblError.text = string.Empty;
        Wait(true);
        LANROREX_StaticFunctions.GetNetworkManager().SignIn(inputLogin.text, inputPassword.text, gameObject, "OnSignInResponse");
    }

    public void OnSignInResponse(JsonData _data)
    {
        Wait(false);
        if (_data["status"].ToString() == "success")
        {
            if (evtSignedIn != null)
                evtSignedIn(this);
        }
        else
            lblError.text = GetErrorMessage(_data, "LOGIN_ERROR");
    }

    /// <summary>
    /// The server's error message, or the text of _sDefaultKey when the answer holds none.
    /// </summary>
    public static string GetErrorMessage(JsonData _data, string _sDefaultKey)
    {
        // Each level is checked before it is read, so an answer with no error entry, or an error
        // that is not an object, falls back to the default text. For example, {"status":"fail"}
        // returns Language.Get(_sDefaultKey).
        if (_data.ContainsKey("error") && _data["error"].IsObject && _data["error"].ContainsKey("message"))
            return _data["error"]["message"].ToString();
        return Language.Get(_sDefaultKey);
    }

    public void OnBtnSkipClicked()
    {
        // The network manager is told first, so listeners of evtBtnSkipCliked already see the
        // skipped state.
        LANROREX_StaticFunctions.GetNetworkManager().SkipAuthentification();
        if (evtBtnSkipCliked != null)
            evtBtnSkipCliked(this);
    }

    public void OnBtnRegisterClicked()
    {
        if (evtBtnRegisterCliked != null)
            evtBtnRegisterCliked(this);
    }

    public void OnBtnBackClicked()
    {
        if (evtBtnGoBackCliked != null)
            evtBtnGoBackCliked(this);
    }

    void Update()
    {
        if (!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
            OnBtnBackClicked();
    }
}
