/*
 * Tracks whether a building is activated and keeps its look and its listeners in step with that
 * flag. The flag starts from beginActivated and is restored from serialized values. After
 * deserialization it is taken from a dependency-tree entry named after the game object plus
 * "/activate" when one exists, and that entry's changes then drive SetActivated if
 * activateWithDependency is set. Every real change is serialized, swaps sprite and shader, resets
 * the lock icon, broadcasts OnActivated or OnDeactivated and raises BuildingActivatedEvent.
 */
using System.Collections.Generic;
using Engine;
using Engine.DependencyTree;
using IXBERO.Core;
using UnityEngine;

[RequireComponent(typeof(Serializing), typeof(SpriteRenderer))]
public class RWActivateBuilding : MonoBehaviour {
	public bool activateWithDependency = true;
    public bool greyWhenInactive = true;
	public Sprite deactivatedSprite;
    public bool beginActivated;
    public GameObject iconLockPrefab;
    public const string LockedIconKey = "iconLocked";

	[SelfReference]
	public Serializing serializing;

	[SelfReference]
	public SpriteRenderer spriteRenderer;

	private Sprite _activatedSprite;
    private bool _activated;
	private RWActivateProperties _props;

    public delegate void BuildingActivatedEventHandler(RWBuilding building, bool activated);
    public event BuildingActivatedEventHandler BuildingActivatedEvent;

    private void Awake() {
		_activated = beginActivated;
        // Captures the sprite set in the renderer before any deactivated sprite can replace it, so
        // that it can be restored on activation.
        _activatedSprite = spriteRenderer.sprite;
    }

	private void OnDeserialized() {
		// add dependency
		Dependency d = ActivationDependency;
		if(d != null) {
			d.AchievedChangedEvent += OnDependencyAchieved;
			// When a dependency exists, its achieved state overrides the deserialized flag, even
			// if activateWithDependency is false.
			_activated = d.IsAchieved;
		}

		SetActivatedGraphics(_activated);
        ResetLockedIcon();
	}

	private void OnDestroy() {
		// remove dependency
		Dependency d = ActivationDependency;
		if(d != null) {
			d.AchievedChangedEvent -= OnDependencyAchieved;
		}
	}

	public RWActivateProperties Props {
        get {
			if (_props == null) {
                _props = new RWActivateProperties(gameObject.name);
			}
			return _props;
        }
    }

    private string DependencyKey { get { return gameObject.name + "/activate"; } }

	public Dependency ActivationDependency {
		get {
			Dependency d = null;
			DependencyTree tree = SingletonMonobehaviour<DependencyTree>.InstanceIfAvailable;
            if (tree != null) {
				tree.TryGetDependency(DependencyKey, out d);
			}
			return d;
		}
	}

    public bool IsActivated { get { return _activated; } }

    public bool SetActivated( bool activated ) {
        // Unchanged input returns false with no side effects. A change returns true after saving,
        // updating graphics and notifying, in that order.
        if( activated != _activated ) {
			_activated = activated;
            serializing.Serialize();
			SetActivatedGraphics(_activated);
            ResetLockedIcon();

        	if (_activated) {
        		BroadcastMessage("OnActivated", SendMessageOptions.DontRequireReceiver);
        	} else {
				BroadcastMessage("OnDeactivated", SendMessageOptions.DontRequireReceiver);
			}

            // GetComponent returns null when no RWBuilding is on this object, and listeners then
            // receive null as the building.
            FireBuildingActivatedEvent(GetComponent<RWBuilding>(), _activated);

            return true;
        }
        return false;
    }

    protected virtual void FireBuildingActivatedEvent(RWBuilding building, bool activated) {
        if (BuildingActivatedEvent != null) {
            BuildingActivatedEvent.Invoke(building, activated);
        }
    }

	private void OnDependencyAchieved(Dependency d, bool achieved) {
		if (activateWithDependency) {
			SetActivated(achieved);
		}
	}

	private void SetActivatedGraphics(bool activated) {
		// Without a deactivated sprite, the sprite stays as it is and only the shader shows the
		// state.
		if(deactivatedSprite != null) {
			if (activated) {
				spriteRenderer.sprite = _activatedSprite;
			} else {
				spriteRenderer.sprite = deactivatedSprite;
			}
		}

		SetGreyShader(!activated);
	}

	private void SetGreyShader(bool enabled) {
		// When greyWhenInactive is off, this returns before the OnSpriteChanged broadcast, so a
		// sprite swap alone notifies no one. When it is on, each call creates a new material.
		if(!greyWhenInactive) {
			return;
		}

		if(enabled) {
			spriteRenderer.material = new Material(Shader.Find("Sprites/Greyscale"));
		} else {
			spriteRenderer.material = new Material(Shader.Find("Sprites/Default"));
		}

		BroadcastMessage("OnSpriteChanged", spriteRenderer, SendMessageOptions.DontRequireReceiver);
	}

    private void ResetLockedIcon() {
        // Removing first keeps repeated calls from leaving a stale icon; the lock is shown only
        // while the building is inactive and a prefab is set.
        GridTileIcon.Instance(this).RemoveIcon(LockedIconKey);

        if(iconLockPrefab != null && !_activated) {
            GridTileIcon.Instance(this).SetIcon(LockedIconKey, iconLockPrefab, 0, null, GridTileIcon.IconPositioning.Top);
        }
    }

    protected void OnSerialize(Dictionary<string, object> values) {
        values["active"] = _activated;
    }

    protected void OnDeserialize(Dictionary<string, object> values) {
        if( values.ContainsKey("active") ) {
            // A missing "active" key keeps the current value, which after Awake is beginActivated.
            _activated = (bool)values["active"];
        }
    }
}
