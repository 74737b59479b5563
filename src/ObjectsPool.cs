/*
 * Deactivated objects from every pool share one list, and a request by name reuses a matching one
 * before building a new instance from that pool's prefab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Hands out objects by pool name, reusing returned ones before instantiating the pool's prefab.
/// </summary>
public class ObjectsPool : Singleton<ObjectsPool>
{
	[Serializable]
	public class Pool
	{
		public string poolName;
		public GameObject prefab;
	}

	public Pool[] pools;

	private readonly List<PoolObject> pooled = new List<PoolObject>();

	public GameObject GetObjectFromPool(string poolName, Vector3 position, Quaternion rotation)
	{
		// The p test skips entries whose objects were destroyed while pooled, because Unity treats
		// them as false.
		PoolObject po = pooled.FirstOrDefault(p => p && p.poolName == poolName);
		if (po != null)
		{
			pooled.Remove(po);
		}
		else
		{
			// First throws when no pool has this name.
			GameObject go = Instantiate(pools.First(p => p.poolName == poolName).prefab, position, rotation);
			// The added PoolObject carries the pool name that later requests match on.
			po = go.AddComponent<PoolObject>();
			po.poolName = poolName;
		}
		po.isPooled = false;
		po.transform.position = position;
		po.transform.rotation = rotation;
		po.gameObject.SetActive(true);
		return po.gameObject;
	}

	public void ReturnObjectToPool(GameObject go)
	{
		PoolObject po = go.GetComponent<PoolObject>();
		po.isPooled = true;
		go.SetActive(false);
		pooled.Add(po);
	}
}
