/*
 * Runs a menu screen whose buttons raise events for a listener, plus a share flow. When a share
 * completes and the user is logged in, the response goes to the server, and a billz value in a
 * successful reply replaces the local count. The nonos label is refreshed on each show, and Escape
 * acts as back unless buttons are blocked.
 */
using LitJson;
using UnityEngine;

public class GUI_Home : GUI_Base
{
    public event ButtonHandler evtBtnBackClicked;
    public event ButtonHandler evtBtnPlayCliked;
    public event ButtonHandler evtBtnMarketCliked;
    public event ButtonHandler evtBtnNextPageCliked;
    public event ButtonHandler evtBtnBillzCliked;
    public event ButtonHandler evtBtnConnectCliked;
    public event ButtonHandler evtBtnNonosClicked;

    LANROREX_ShareManager scrptShare; 
    public UILabel lblNonosAmount;

    protected override void GuiShown()
    {
        base.GuiShown();
        scrptShare = LANROREX_StaticFunctions.GetShareManager();

        lblNonosAmount.text = LANROREX_StaticFunctions.GetDataManager().GetNbNonos() + string.Empty;
    }

    public void OnBtnConnectClicked()
    {
        if (evtBtnConnectCliked != null)
            evtBtnConnectCliked(this);
    }

    public void OnBtnNonosClicked()
    {
        if (evtBtnNonosClicked != null)
            evtBtnNonosClicked(this);
    }

    public void OnBtnBillzClicked()
    {
        if (evtBtnBillzCliked != null)
            evtBtnBillzCliked(this);
    }

    public void OnBtnShareCliked()
    {
        // Subscribes once per click; the handler removes itself when the response arrives.
        scrptShare.evtFacebookShare += OnShareResponse;
        scrptShare.FacebookShare(Language.Get("SHARE_SHARE_GAME_TEXT"));
    }

    void OnShareResponse(string _sResponse)
    {
        scrptShare.evtFacebookShare -= OnShareResponse;

        // The responses error, uncomplete and empty count as not shared, so nothing is sent and no
        // wait starts.
        if (_sResponse != "error" && _sResponse != "uncomplete" && _sResponse != string.Empty && LANROREX_StaticFunctions.GetNetworkManager().GetIsLogged())
        {
            Wait(true);
            LANROREX_StaticFunctions.GetNetworkManager().GameSharedOnFacebook(this.gameObject, "OnReponseFromServerFacebook", _sResponse);
        }
    }

    void OnReponseFromServerFacebook(LitJson.JsonData data)
    {
        int iBillz;
        // Wait is cleared whether or not the reply succeeds; a billz value that does not parse
        // leaves the local count unchanged.
        if (data["status"].ToString() == "success" && int.TryParse(data["data"]["billz"].ToString(), out iBillz))
        {
            LANROREX_StaticFunctions.GetDataManager().SetBillz(iBillz);
        }

        Wait(false);
    }

    public void OnBtnPlayClicked()
    {
        if (evtBtnPlayCliked != null)
            evtBtnPlayCliked(this);
    } 

    public void OnBtnMarketClicked()
    {
        if (evtBtnMarketCliked != null)
            evtBtnMarketCliked(this);
    }

    public void OnBtnNextPageClicked()
    {
        if (evtBtnNextPageCliked != null)
            evtBtnNextPageCliked(this);
    } 

    public void OnBtnBackClicked()
    {
        if (evtBtnBackClicked != null)
            evtBtnBackClicked(this);
    } 

    void Update()
    {
        if (!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
        {
            OnBtnBackClicked();
        }
    }
}
