using UnityEngine;

/// <summary>
/// Buy button of a billz pack; GUI_Billz fills in the store product identifier.
/// </summary>
public class GUI_ButtonBillz : MonoBehaviour
{
    public string sBillzPackName;
}
