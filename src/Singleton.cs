using UnityEngine;

/// <summary>
/// MonoBehaviour singleton: Instance is the object of type T in the scene, or, when there is none,
/// a new one on its own GameObject that is kept across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			// A destroyed instance compares equal to null, so it is looked up or made again.
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
				if (instance == null)
				{
					GameObject singleton = new GameObject("(singleton) " + typeof(T).Name);
					instance = singleton.AddComponent<T>();
					DontDestroyOnLoad(singleton);
				}
			}
			return instance;
		}
	}
}
