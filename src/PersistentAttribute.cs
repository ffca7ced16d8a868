using System;

/// <summary>
/// Marks a field of an AbstractState that is saved under its name and restored on load.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class PersistentAttribute : Attribute
{
}
