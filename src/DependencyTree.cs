using System.Collections.Generic;
using Engine;
using IXBERO.Core;

/// <summary>
/// The city's dependencies by key: "&lt;building&gt;/activate" for each building the data file gives
/// an activation. They follow every change of the game state while the tree lives.
/// </summary>
public class DependencyTree : SingletonMonobehaviour<DependencyTree>
{
	private readonly Dictionary<string, Dependency> dependencies = new Dictionary<string, Dependency>();

	protected override void Awake()
	{
		base.Awake();
		foreach (string name in RWBuildingProperties.Names)
		{
			RWActivateProperties props = new RWActivateProperties(name);
			if (props.Building != null)
			{
				dependencies[name + "/activate"] = new Dependency(props.Building, props.Level);
			}
		}
		GameState.Instance.ValueChangedEvent += OnValueChanged;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameState state = GameState.InstanceIfAvailable;
		if (state != null)
		{
			state.ValueChangedEvent -= OnValueChanged;
		}
	}

	public bool TryGetDependency(string key, out Dependency dependency)
	{
		return dependencies.TryGetValue(key, out dependency);
	}

	private void OnValueChanged(string key, object oldValue, object newValue)
	{
		foreach (Dependency d in dependencies.Values)
		{
			d.Check();
		}
	}
}
