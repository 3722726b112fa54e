/*
 * Runs the boost shop: it lists each boost in tBoosts with its price and bought state, and buys or
 * refunds one boost type at a time. When logged in, the network manager makes the exchange and
 * answers through OnBoostBought or OnBoostPayBack, which apply the server's billz total. Offline,
 * billz are changed locally. The data manager holds both the billz count and the bought boosts.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// Boost shop: buys and refunds the boosts of tBoosts, through the server when logged in, else locally.
/// </summary>
public class GUI_Nonos : GUI_Base
{
    public event ButtonHandler evtBtnBackCliked;
    public event ButtonHandler evtBtnBillzCliked;
    public event ButtonHandler evtBtnConnectCliked;
    public event ButtonHandler evtNotEnoughBillz;

    public GUI_Base scrptMainPrevious;
    public AI_Boost[] tBoosts;

    public UILabel lblBillz;
    public UILabel lblBoosts;
    public UILabel lblError;

    AI_Boost scrptCurBoost;

    protected override void GuiShown()
    {
        base.GuiShown();
        lblError.text = string.Empty;
        UpdateLabels();
    }

    void UpdateLabels()
    {
        LANROREX_DataManager scrptData = LANROREX_StaticFunctions.GetDataManager();
        lblBillz.text = scrptData.GetNbBillz() + string.Empty;
        string sLines = string.Empty;
        // There is one line per shop entry, with a newline only between lines. The bought check
        // goes by type, so two entries of the same type show the same state.
        foreach (AI_Boost boost in tBoosts)
            sLines += (sLines.Length > 0 ? "\n" : string.Empty) + boost.sName + " " + boost.iPrice + " "
                + Language.Get(scrptData.GetBoost(boost.boostType) != null ? "NONOS_BOUGHT" : "NONOS_NOT_BOUGHT");
        lblBoosts.text = sLines;
    }

    #region BUY AND REFUND
    public void OnBtnBuyBoostBillzClicked() { Exchange(AdditionnalCollection.eBoostType.BillzX2, true); }
    public void OnBtnBuyBoostNonosClicked() { Exchange(AdditionnalCollection.eBoostType.NoNosX2, true); }
    public void OnBtnRefundBoostBillzClicked() { Exchange(AdditionnalCollection.eBoostType.BillzX2, false); }
    public void OnBtnRefundBoostNonosClicked() { Exchange(AdditionnalCollection.eBoostType.NoNosX2, false); }

    /// <summary>
    /// Buys (_bBuy) a boost not bought yet, or refunds a bought one.
    /// </summary>
    void Exchange(AdditionnalCollection.eBoostType _type, bool _bBuy)
    {
        LANROREX_DataManager scrptData = LANROREX_StaticFunctions.GetDataManager();
        // A buy uses the shop's entry for the type, while a refund uses the boost the data manager
        // holds, so the refund pays back that boost's price.
        AI_Boost boost = _bBuy ? FindBoost(_type) : scrptData.GetBoost(_type);
        // Nothing happens for an unknown type, for a refund of a boost that was not bought, or for
        // a second buy of a bought one.
        if (boost == null || (_bBuy && scrptData.GetBoost(_type) != null))
            return;

        lblError.text = string.Empty;
        // The price is checked locally before any server call, but the server can still answer
        // NotEnoughBillz.
        if (_bBuy && scrptData.GetNbBillz() < boost.iPrice)
        {
            if (evtNotEnoughBillz != null)
                evtNotEnoughBillz(this);
        }
        else if (LANROREX_StaticFunctions.GetNetworkManager().GetIsLogged())
        {
            // BoostResponse receives only the JSON, so the boost is kept here until the answer
            // arrives.
            scrptCurBoost = boost;
            Wait(true);
            if (_bBuy)
                LANROREX_StaticFunctions.GetNetworkManager().BuyBoost(gameObject, "OnBoostBought", boost);
            else
                LANROREX_StaticFunctions.GetNetworkManager().PayBackBoost(gameObject, "OnBoostPayBack", boost);
        }
        else
        {
            // Offline example: with 500 billz and a price of 200, buying leaves 300 and refunding
            // adds the 200 back.
            scrptData.SetBillz(scrptData.GetNbBillz() + (_bBuy ? -boost.iPrice : boost.iPrice));
            SetBought(boost, _bBuy);
        }
    }

    public void OnBoostBought(JsonData _data) { BoostResponse(_data, true); }
    public void OnBoostPayBack(JsonData _data) { BoostResponse(_data, false); }

    void BoostResponse(JsonData _data, bool _bBought)
    {
        Wait(false);
        int iBillz;
        if (_data["status"].ToString() == "success")
        {
            // The server's total replaces the local one. If data.billz does not parse as an int,
            // the local total stays as it was, but the boost is still marked as bought or
            // refunded.
            if (int.TryParse(_data["data"]["billz"].ToString(), out iBillz))
                LANROREX_StaticFunctions.GetDataManager().SetBillz(iBillz);
            SetBought(scrptCurBoost, _bBought);
        }
        else if (_bBought && _data["error"]["type"].ToString() == "NotEnoughBillz")
        {
            if (evtNotEnoughBillz != null)
                evtNotEnoughBillz(this);
        }
        else
            lblError.text = GUI_Login.GetErrorMessage(_data, "NONOS_ERROR");
    }

    void SetBought(AI_Boost _boost, bool _bBought)
    {
        if (_bBought)
            LANROREX_StaticFunctions.GetDataManager().AddBoost(_boost);
        else
            LANROREX_StaticFunctions.GetDataManager().RemoveBoost(_boost);
        // Labels are redrawn after both adding and removing a boost, so the price and bought state
        // stay current.
        UpdateLabels();
    }

    AI_Boost FindBoost(AdditionnalCollection.eBoostType _type)
    {
        foreach (AI_Boost boost in tBoosts)
            if (boost.boostType == _type)
                return boost;
        return null;
    }

    #endregion

    public void OnBtnBackClicked()
    {
        if (evtBtnBackCliked != null)
            evtBtnBackCliked(this);
    }

    public void OnBtnBillzClicked()
    {
        if (evtBtnBillzCliked != null)
            evtBtnBillzCliked(this);
    }

    public void OnBtnConnectClicked()
    {
        if (evtBtnConnectCliked != null)
            evtBtnConnectCliked(this);
    }

    void Update()
    {
        if (!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
            OnBtnBackClicked();
    }
}
