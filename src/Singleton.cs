using UnityEngine;

/// <summary>
/// Instance is the one T in the scene; when there is none (or it was destroyed) a new GameObject
/// carrying T is made, and its Awake runs before Instance returns. A made one is kept across scene
/// loads, as the scene loader and its back history must be.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
			}
			if (instance == null)
			{
				instance = new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}
}
