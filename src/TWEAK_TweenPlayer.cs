using UnityEngine;

/// <summary>
/// Marks a tween to play on demand (the HUD's coin shake); no member is called.
/// </summary>
public class TWEAK_TweenPlayer : MonoBehaviour
{
}
