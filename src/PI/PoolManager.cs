using System;
using System.Collections.Generic;
using UnityEngine;

namespace PI
{
	/// <summary>
	/// One pool per prefab name. Spawn reuses a despawned instance or makes a new one from
	/// the prefab of that name in Resources; Despawn hides the object and
	/// keeps it for the next Spawn of its name, whatever it has been renamed to.
	/// </summary>
	public static class PoolManager
	{
		static Dictionary<string, Stack<GameObject>> pools = new Dictionary<string, Stack<GameObject>>();
		static int serialCount;

		public static GameObject Spawn(string name, Vector3 position)
		{
			GameObject obj = null;
			Stack<GameObject> pool;
			if (pools.TryGetValue(name, out pool))
			{
				// Objects destroyed with their scene are dropped.
				while (obj == null && pool.Count > 0)
				{
					obj = pool.Pop();
				}
			}
			if (obj == null)
			{
				obj = Create(name);
			}
			obj.transform.position = position;
			obj.SetActive(true);
			PoolObject po = obj.GetComponent<PoolObject>();
			po.serialNumber = ++serialCount;
			if (po.Spawned != null)
			{
				po.Spawned(po, EventArgs.Empty);
			}
			return obj;
		}

		/// <summary>
		/// An object the pool did not make is destroyed.
		/// </summary>
		public static void Despawn(GameObject obj)
		{
			PoolObject po = obj.GetComponent<PoolObject>();
			if (po == null)
			{
				UnityEngine.Object.Destroy(obj);
				return;
			}
			if (po.Despawned != null)
			{
				po.Despawned(po, EventArgs.Empty);
			}
			obj.SetActive(false);
			Stack<GameObject> pool;
			if (!pools.TryGetValue(po.poolName, out pool))
			{
				pool = new Stack<GameObject>();
				pools.Add(po.poolName, pool);
			}
			pool.Push(obj);
		}

		static GameObject Create(string name)
		{
			GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(name, typeof(GameObject)));
			obj.name = name;
			PoolObject po = obj.GetComponent<PoolObject>();
			if (po == null)
			{
				po = obj.AddComponent<PoolObject>();
			}
			po.poolName = name;
			return obj;
		}
	}
}
