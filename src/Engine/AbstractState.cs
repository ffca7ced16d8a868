/*
 * Keeps one singleton's saved state inside the Storage object chosen by its lifecycle. On Awake,
 * loadState finds or creates a dictionary under the storage key. That dictionary holds two
 * sub-dictionaries: a free-form key/value table reached through Persistent, GetValue and SetValue,
 * and a table of [Persistent]-tagged instance fields keyed by field name. Saved field values are
 * copied into the object on load and copied back whenever storage raises OnSync. SetValue raises
 * ValueChangedEvent and AnyValueChangedEvent on real changes, except while the state is being
 * built for the first time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LanvoRix;
using IXBERO.Core;
using IXBERO.Storage;

namespace Engine {
	public abstract class AbstractState<T> : SingletonMonobehaviour<T> where T : AbstractState<T> {
		public const string DictionaryKey = "dictionary";
		public const string FieldsKey = "fields";

		/// <summary>
		/// Root dictionary for this state inside storage.Root, holding the DictionaryKey and
		/// FieldsKey sub-dictionaries; changing them changes what storage holds.
		/// </summary>
		private Dictionary<string, object> persistent;
		private Dictionary<string, object> persistentDictionary;
		private Dictionary<string, object> persistentFields;
		/// <summary>
		/// Handles of tagged fields, filled on the first sync in either direction and reused
		/// afterward.
		/// </summary>
		private List<RuntimeFieldHandle> persistentFieldHandles;

		private Storage storage;

		//Indicates whether this is the first time we've played this game or whether we've loaded from storage.
		protected bool isNewState;

		public delegate void ValueChangedHandler(string key, object oldValue, object newValue);
		public delegate void AnyValueChangedHandler();

		public event ValueChangedHandler ValueChangedEvent;
		public event AnyValueChangedHandler AnyValueChangedEvent;

		/// <summary>
		/// Raises the per-key event first, then the catch-all one; either may have no subscribers.
		/// </summary>
		public void FireValueChangedHandler (string key, object oldValue, object newValue)
		{
			if (ValueChangedEvent != null) {
				ValueChangedEvent(key, oldValue, newValue);
			}
			if (AnyValueChangedEvent != null) {
				AnyValueChangedEvent();
			}
		}
		
		public void FireAnyValueChangedEvent ()
		{
			if (AnyValueChangedEvent != null) {
				AnyValueChangedEvent();
			}
		}
	
		#region State stuff.
		
		protected abstract void OnNewGameState();
		
		//returns the storage key to be used when saving/loading our state
		protected abstract string GetStorageKey();

		//Each new state object will pick  a lifecycle scope. 
		//Game state will likely need to live the longest.
		protected abstract StorageLifecycle GetLifecycle();

		#endregion
		
		//Assumptions: This is all the data we want to be persisted.
		//We try to use the dictionaries as little as possible.
		protected AbstractState() {}
		/// <summary>
		/// Resolves the key/value table on first use by reading persistent, so it only works after
		/// Awake has run loadState.
		/// </summary>
		protected Dictionary<string, object> Persistent
		{
			get {
				if (persistentDictionary == null) {
					if (!persistent.ContainsKey(DictionaryKey)) {
						persistent.Add(DictionaryKey, new Dictionary<string, object>());
					}
					persistentDictionary = (Dictionary<string, object>)persistent[DictionaryKey];
				}
				return persistentDictionary;
			}
		}

		/// <summary>
		/// Storage must be fetched before loadState, which reads storage.Root and subscribes to its
		/// OnSync.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake();
			storage = Storage.Get(GetLifecycle());
			loadState();
		}
		
		protected virtual void Start() {}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			// Drops per-key subscribers and detaches from storage so a destroyed object is no
			// longer read during a sync.
			ValueChangedEvent = null;
			if (storage != null) {
				storage.OnSync -= syncToStorage;
			}
		}

		public virtual object GetValue(string key, object defaultValue)
		{
			object value;
			if (!Persistent.TryGetValue(key, out value))
			{
				value = defaultValue;
			}

			return value;
		}

		/// <summary>
		/// The stored object is cast to V, so a value stored under another type makes the cast
		/// throw rather than return the default.
		/// </summary>
		public V GetValue<V>(string key, V defaultValue)
		{
			return (V)GetValue(key, (object)defaultValue);
		}

		public virtual void SetValue(string key, object value)
		{
			// While OnNewGameState seeds initial values, writes go straight in and raise no change
			// events.
			if (isNewState)
			{
				Persistent[key] = value;
			}
			else
			{
				object oldValue;

				// An absent key counts as an old value of null, so setting null on an absent key
				// stores nothing and raises nothing.
				if (!Persistent.TryGetValue(key, out oldValue))
				{
					oldValue = null;
				}

				// Setting "gold" to 5 when it already holds 5 gives Equals true, so nothing is
				// stored or raised.
				if (!object.Equals(oldValue, value))
				{
					Persistent[key] = value;
					OnValueChanged(key, oldValue, value);
				}
			}
		}

		protected virtual void OnValueChanged(string key, object oldValue, object newValue)
		{
			FireValueChangedHandler(key, oldValue, newValue);
		}

		private void loadState()
		{
			// Existing state: missing sub-dictionaries are recreated, then saved field values are
			// pushed into the tagged fields before sync is hooked up.
			if (storage.Root.ContainsKey(GetStorageKey())) {
				persistent = (Dictionary<string, object>)storage.Root[GetStorageKey()];
				if (!persistent.ContainsKey(DictionaryKey)) {
					persistent[DictionaryKey] = new Dictionary<string, object>();
				}
				persistentDictionary = (Dictionary<string, object>)persistent[DictionaryKey];
				if (!persistent.ContainsKey(FieldsKey)) {
					persistent[FieldsKey] = new Dictionary<string, object>();
				}
				persistentFields = (Dictionary<string, object>)persistent[FieldsKey];
				syncToFields();
				storage.OnSync += syncToStorage;
			} else {
				// First run: build the empty structure, register it under the storage key, then
				// let the subclass seed values with isNewState true; resetting it afterward makes
				// later SetValue calls raise events.
				persistent = new Dictionary<string, object>();
				persistentFields = new Dictionary<string, object>();
				persistent[FieldsKey] = persistentFields;
				persistentDictionary = new Dictionary<string, object>();
				persistent[DictionaryKey] = persistentDictionary;
				storage.Root[GetStorageKey()] = persistent;
				storage.OnSync += syncToStorage;
				isNewState = true;
				OnNewGameState();
				isNewState = false;
			}
		}


		// Going to use a special Attribute for "[Persistent]". Keeps track of our Runtime handles to persistent fields.
		private void reflectOnPersistentFields()
		{
			persistentFieldHandles = new List<RuntimeFieldHandle>();
			Type type = this.GetType();
			var fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			foreach (FieldInfo fi in fields) {
				// Inherit is false, so only an attribute placed directly on the field counts.
				if (fi.IsDefined(typeof(PersistentAttribute), false)) {
					persistentFieldHandles.Add(fi.FieldHandle);
				}
			}
		}

		private Dictionary<string,object> getFieldsDictionary() {
			// Creates the fields table only when neither the cached reference nor a stored entry
			// exists; loadState sets the cached reference on both paths.
			if (persistentFields == null && !persistent.ContainsKey(FieldsKey)) {
				persistent.Add(FieldsKey, new Dictionary<string, object>());
				persistentFields = (Dictionary<string, object>)persistent[FieldsKey];
			}
			return persistentFields;
		}

		private void syncToStorage()
		{
			if (persistentFieldHandles == null) {
				reflectOnPersistentFields();
			}

			if (persistent != null) {
				var dict = getFieldsDictionary();
				foreach (RuntimeFieldHandle rfh in persistentFieldHandles) {
					var field = FieldInfo.GetFieldFromHandle(rfh);
					// Keys by field name alone, overwriting whatever the table held under that
					// name.
					dict[field.Name] = field.GetValue(this);
				}
			}
		}

		private void syncToFields()
		{
			if (persistentFieldHandles == null) {
				reflectOnPersistentFields();
			}

			if (persistent != null) {
				var dict = getFieldsDictionary();
				foreach (RuntimeFieldHandle rfh in persistentFieldHandles) {
					var field = FieldInfo.GetFieldFromHandle(rfh);
					// Fields with no saved entry keep their current values; a saved value of the
					// wrong type makes FieldInfo.SetValue throw.
					if (dict.ContainsKey(field.Name)) {
						field.SetValue(this, dict[field.Name]);
					}
				}
			}
		}
	}
}
