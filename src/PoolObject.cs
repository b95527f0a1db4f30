using System;
using UnityEngine;

/// <summary>
/// Marks an object of PI.PoolManager. Spawned and Despawned run each time the pool hands the
/// object out or takes it back; serialNumber is new on every spawn, so a holder can tell whether
/// the object has been reused since.
/// </summary>
public class PoolObject : MonoBehaviour
{
	public EventHandler Spawned;
	public EventHandler Despawned;
	public int serialNumber;
	public string poolName;
}
