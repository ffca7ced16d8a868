using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Whether music and sound effects play; each change is logged.
/// </summary>
public class AudioManager : SingletonMonobehaviour<AudioManager>
{
	public bool MusicEnabled { get; private set; } = true;
	public bool SFXEnabled { get; private set; } = true;

	public void EnableMusic(bool enabled, bool fade)
	{
		MusicEnabled = enabled;
		Debug.Log(string.Format("[Audio] Music {0}{1}", enabled ? "on" : "off", fade ? " (fading)" : string.Empty));
	}

	public void EnableSFX(bool enabled)
	{
		SFXEnabled = enabled;
		Debug.Log("[Audio] Sound effects " + (enabled ? "on" : "off"));
	}
}
