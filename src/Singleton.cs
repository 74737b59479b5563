using UnityEngine;

/// <summary>
/// Base of every manager, view and popup: inst is the scene's one instance of T, found also while
/// its GameObject is inactive, and null once it is destroyed or absent.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T inst
	{
		get
		{
			if (instance == null)
			{
				T[] found = Resources.FindObjectsOfTypeAll<T>();
				instance = found.Length > 0 ? found[0] : null;
			}
			return instance;
		}
	}
}
