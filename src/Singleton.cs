using UnityEngine;

/// <summary>
/// One instance per type: the scene's object, else a new object made on first use.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<T>();
			if (instance == null)
				instance = new GameObject(typeof(T).Name).AddComponent<T>();
			return instance;
		}
	}
}
