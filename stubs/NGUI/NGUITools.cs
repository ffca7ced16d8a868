// Stand-in for the NGUI UI kit's NGUITools (not the real kit): adding a copy of a prefab under a parent.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
		}
		return go;
	}
}
