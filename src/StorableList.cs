using System.Collections.Generic;

/// <summary>
/// A list that Storage keeps with its exact type.
/// </summary>
public class StorableList<T> : List<T>
{
}
