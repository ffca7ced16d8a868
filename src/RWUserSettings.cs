using UnityEngine;
using IXBERO.Storage;
using LanvoRix;
using Engine;
using IXBERO.Core;

/// <summary>
/// Keeps the players settings that needs to be stored to disk
/// </summary>
public class RWUserSettings : AbstractState<RWUserSettings>
{
	public const string MusicEnabledKey = "MusicEnabled";
	public const string SoundEffectsEnabledKey = "SoundEffectsEnabled";
	public const string NotificationsEnabledKey = "NotificationsEnabled";
	public const string LanguageKey = "Language";
	public const string LimitFramerateKey = "LimitFramerate";

	public string StorageKey = "UserState";
	
	protected override void Awake()
	{
		base.Awake();
		Localization.language = Language.Name;
		Engine.Formatter.Instance.Reset(Language.LocaleIdentifier);
	}

	protected override void Start()
	{
		base.Start();
	}
	
	protected override void OnNewGameState()
	{
		MusicEnabled = true;
		SoundEffectsEnabled = true;
	}

	public bool MusicEnabled
	{
		get { return GetValue(MusicEnabledKey, true); }
		set { SetValue(MusicEnabledKey, value); }
	}
	
	public bool SoundEffectsEnabled
	{
		get { return GetValue<bool>(SoundEffectsEnabledKey, true); }
		set { SetValue(SoundEffectsEnabledKey, value); }
	}
	
	public bool NotificationsEnabled
	{
		get { return GetValue<bool>(NotificationsEnabledKey, true); }
		set { SetValue(NotificationsEnabledKey, value); }
	}
	public bool LimitFramerateEnabled
	{
		// For now only limit fr. on ios
		get { 
			bool b=false;
#if UNITY_IPHONE
			b = true;
#endif
			return GetValue(LimitFramerateKey, b); 
		}
		set { SetValue(LimitFramerateKey, value); }
	}

	public RWEnums.Language Language
	{
		get { 
			return RWEnums.Language.Get(GetValue(LanguageKey,RWEnums.Language.English.Name));
		}
		set {	
			SetValue(LanguageKey, value.Name);
			Localization.language = value.Name;
			Engine.Formatter.Instance.Reset(value.LocaleIdentifier);
		}
	}

	/******* State-specific code **********/
	protected override string GetStorageKey() { return StorageKey; }
	protected override StorageLifecycle GetLifecycle() { return StorageLifecycle.Player; }
}
