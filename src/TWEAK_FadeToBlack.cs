using System.Collections;
using UnityEngine;

/// <summary>
/// Black sprite fading in, staying and fading out in real time (it runs while the game is
/// paused), then the object destroys itself.
/// </summary>
public class TWEAK_FadeToBlack : MonoBehaviour
{
	#region Variables
	public UISprite									sprtBlack;
	#endregion

	#region Functions
	public void Fade(float _fDurationIn, float _fDurationStay, float _fDurationOut)
	{
		StartCoroutine(Fading(_fDurationIn, _fDurationStay, _fDurationOut));
	}

	/// <summary>
	/// Starts fully black.
	/// </summary>
	public void FadeOut(float _fDurationStay, float _fDurationOut)
	{
		StartCoroutine(Fading(0, _fDurationStay, _fDurationOut));
	}

	private IEnumerator Fading(float _fIn, float _fStay, float _fOut)
	{
		float fStart = Time.realtimeSinceStartup;
		float fElapsed;
		do
		{
			fElapsed = Time.realtimeSinceStartup - fStart;
			Color color = sprtBlack.color;
			color.a = (fElapsed < _fIn) ? fElapsed / _fIn : 1 - Mathf.Clamp01((fElapsed - _fIn - _fStay) / Mathf.Max(_fOut, 0.0001f));
			sprtBlack.color = color;
			yield return null;
		}
		while (fElapsed < _fIn + _fStay + _fOut);

		Destroy(gameObject);
	}
	#endregion
}
