/*
 * Sends the sign-up form to the network manager, and Wait(true) stays on until the reply comes
 * back through OnRegisterResponse. A success status raises evtOnRegisterSuccess. Any other reply
 * puts the server's message, or the REGISTER_ERROR text, in the error label, using the helper
 * shared with the sign-in screen.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// Sign-up screen: sends the account to the server and shows its error message on failure.
/// </summary>
public class GUI_Inscription : GUI_Base
{
    public event ButtonHandler evtOnRegisterSuccess;
    public event ButtonHandler evtBtnGoBackCliked;

    public UIInput inputMail;
    public UIInput inputLogin;
    public UIInput inputPassword;
    public UIInput inputPassword2;
    public UILabel lblError;

    protected override void GuiShown()
    {
        base.GuiShown();
        lblError.text = string.Empty;
    }

    public void OnBtnRegisterClicked()
    {
        lblError.text = string.Empty;
        Wait(true);
        // The five empty strings fill the remaining Register arguments, and the last string
        // matches the reply method's name, OnRegisterResponse.
        LANROREX_StaticFunctions.GetNetworkManager().Register(inputMail.text, inputLogin.text, inputPassword.text, inputPassword2.text,
            "", "", "", "", "", gameObject, "OnRegisterResponse");
    }

    public void OnRegisterResponse(JsonData _data)
    {
        Wait(false);
        // The status is compared as text, and any value other than "success" is treated as a
        // failure.
        if (_data["status"].ToString() == "success")
        {
            if (evtOnRegisterSuccess != null)
                evtOnRegisterSuccess(this);
        }
        else
            lblError.text = GUI_Login.GetErrorMessage(_data, "REGISTER_ERROR");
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
