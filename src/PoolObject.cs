using UnityEngine;

/// <summary>
/// Records which pool of ObjectsPool an object belongs to and whether it sits in the pool.
/// </summary>
public class PoolObject : MonoBehaviour
{
	public string poolName;

	public bool isPooled;
}
