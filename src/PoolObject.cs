using UnityEngine;

/// <summary>
/// Data-only component; nothing here reads or sets its fields.
/// </summary>
public class PoolObject : MonoBehaviour
{
	public string poolName;

	public bool isPooled;
}
