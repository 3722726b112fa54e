/// <summary>
/// A boost sold in the boost shop; the data manager keeps the bought ones until the run ends.
/// </summary>
[System.Serializable]
public class AI_Boost
{
	public string									sId;
	public AdditionnalCollection.eBoostType			boostType;
	public int										iPrice;
	public string									sName;
}
