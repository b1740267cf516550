using UnityEngine;

/// <summary>
/// A component of which the game keeps one live instance. Instance finds the live component of
/// type T, or creates it on an object of its own when there is none yet.
/// </summary>
public class SVSingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (T)FindObjectOfType(typeof(T));
				if (_instance == null)
				{
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return _instance;
		}
	}
}

namespace Wellezo.Core.Util
{
	/// <summary>
	/// The same singleton under the name the vendor's code gives it.
	/// </summary>
	public class SVSingletonBehaviour<T> : global::SVSingletonBehaviour<T> where T : MonoBehaviour
	{
	}
}
