// Stands in for NGUI 3.x NGUITools and BetterList<T>.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static float mVolume = 1f;

	public static float soundVolume
	{
		get { return mVolume; }
		set { mVolume = value; }
	}

	// A copy of prefab (an empty object when null) under parent, at its origin, with its layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// Takes a game object out of its parent at once, so the parent no longer lists it, then destroys it.
	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null)
			go.transform.parent = null;
		if (obj != null)
			Object.Destroy(obj);
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		go.SetActive(state);
	}
}

public class BetterList<T> : IEnumerable<T>
{
	List<T> items = new List<T>();

	public T this[int i]
	{
		get { return items[i]; }
	}

	public void Add(T item)
	{
		items.Add(item);
	}

	public bool Remove(T item)
	{
		return items.Remove(item);
	}

	public bool Contains(T item)
	{
		return items.Contains(item);
	}

	public void Clear()
	{
		items.Clear();
	}

	public IEnumerator<T> GetEnumerator()
	{
		return items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return items.GetEnumerator();
	}
}
