using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Whether music and sound effects play, from the user's saved settings at the start; each change and
/// each sound effect played is logged.
/// </summary>
public class AudioManager : SingletonMonobehaviour<AudioManager>
{
	public bool MusicEnabled { get; private set; }
	public bool SFXEnabled { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		MusicEnabled = RWUserSettings.Instance.MusicEnabled;
		SFXEnabled = RWUserSettings.Instance.SoundEffectsEnabled;
	}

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

	public void PlayDemolish(Engine.Building building)
	{
		PlaySFX("demolish", building);
	}

	public void PlaySpeedup(Engine.Building building)
	{
		PlaySFX("speedup", building);
	}

	public void PlayUpgrade(Engine.Building building)
	{
		PlaySFX("upgrade", building);
	}

	private void PlaySFX(string sound, Engine.Building building)
	{
		if (SFXEnabled)
		{
			Debug.Log(string.Format("[Audio] {0} ({1})", sound, building.name));
		}
	}
}
