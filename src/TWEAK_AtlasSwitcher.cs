using UnityEngine;

/// <summary>
/// Points the reference atlas at the HD or SD atlas for the screen height.
/// </summary>
public class TWEAK_AtlasSwitcher : MonoBehaviour
{
	#region Variables
	public UIAtlas									atlasReference;
	public UIAtlas									atlasSD;
	public UIAtlas									atlasHD;
	public int										iHDMinHeight = 1000;
	#endregion

	#region Functions
	public void CreateAtlas()
	{
		atlasReference.replacement = (Screen.height >= iHDMinHeight) ? atlasHD : atlasSD;
	}
	#endregion
}
