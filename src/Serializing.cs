using System.Collections.Generic;
using IXBERO.Storage;
using UnityEngine;

/// <summary>
/// Saves the dictionary its object's components fill in OnSerialize under its key in Game storage,
/// and on Start hands a saved one back to OnDeserialize, then calls OnDeserialized.
/// </summary>
public class Serializing : MonoBehaviour
{
	public const string StorageKey = "Serializing";

	/// <summary>
	/// The name the values are saved under; empty means the object's path.
	/// </summary>
	public string key;

	public string Key
	{
		get { return string.IsNullOrEmpty(key) ? PathOf(transform) : key; }
	}

	public static Dictionary<string, object> Saved
	{
		get { return Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey); }
	}

	private static string PathOf(Transform t)
	{
		return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;
	}

	private bool serialized;

	public void Serialize()
	{
		serialized = true;
		var values = new Dictionary<string, object>();
		gameObject.SendMessage("OnSerialize", values, SendMessageOptions.DontRequireReceiver);
		Saved[Key] = values;
	}

	public void Delete()
	{
		Saved.Remove(Key);
	}

	/// <summary>
	/// Hands the saved values back to the components: OnDeserialize, then OnDeserialized.
	/// </summary>
	public void Reload()
	{
		serialized = true;
		object values;
		if (Saved.TryGetValue(Key, out values))
		{
			gameObject.SendMessage("OnDeserialize", values, SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessage("OnDeserialized", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// An object that already saved or was restored in this run has nothing to restore: the saved state is its own.
	/// </summary>
	private void Start()
	{
		if (!serialized)
		{
			Reload();
		}
	}
}
