using System.Collections.Generic;
using UnityEngine;
using AdditionnalCollection;

/// <summary>
/// Plays the named clips of the LANROREX_Sound on the same object, each on a free AudioSource of
/// this object (the pools grow as needed). Game sounds are pausable, menu sounds are not; the
/// music loops and follows the music setting.
/// </summary>
public class TWEAK_Sound : MonoBehaviour
{
	#region Variables
	public string									sMusicName;
	public float									fMusicVolume = 0.5f;

	private LANROREX_Sound							scrptSound;
	private List<AudioSource>						lGameSources = new List<AudioSource>();
	private List<AudioSource>						lMenuSources = new List<AudioSource>();
	#endregion

	#region Callbacks
	void Start()
	{
		if (string.IsNullOrEmpty(sMusicName))
			return;

		GetSound();

		AudioSource asMusic = gameObject.AddComponent<AudioSource>();
		asMusic.clip	= scrptSound.GetSoundByName(sMusicName);
		asMusic.loop	= true;
		asMusic.volume	= fMusicVolume * scrptSound.fGlobaleMusicVolume;
		asMusic.Play();
		scrptSound.AddMutableMusic(NewSound(asMusic, fMusicVolume));
	}
	#endregion

	#region Functions
	public void PlaySound(string _sName, float _fVolume)
	{
		GetSound().AddSoundToPausable(NewSound(Play(lGameSources, _sName, _fVolume), _fVolume));
	}

	public void PlaySoundMenu(string _sName, float _fVolume)
	{
		Play(lMenuSources, _sName, _fVolume);
	}

	private LANROREX_Sound GetSound()
	{
		if (scrptSound == null)
			scrptSound = GetComponent<LANROREX_Sound>();
		return scrptSound;
	}

	private AudioSource Play(List<AudioSource> _lPool, string _sName, float _fVolume)
	{
		GetSound();
		AudioSource asSource = _lPool.Find(a => !a.isPlaying);
		if (asSource == null)
		{
			asSource = gameObject.AddComponent<AudioSource>();
			_lPool.Add(asSource);
		}
		asSource.clip	= scrptSound.GetSoundByName(_sName);
		asSource.loop	= false;
		asSource.pitch	= 1;
		asSource.volume	= _fVolume * scrptSound.fGlobaleSoundVolume;
		asSource.Play();
		return asSource;
	}

	private Sound NewSound(AudioSource _asSource, float _fVolume)
	{
		Sound sound		= new Sound();
		sound.asSource	= _asSource;
		sound.fVolume	= _fVolume;
		sound.fPitch	= 1;
		return sound;
	}
	#endregion
}
