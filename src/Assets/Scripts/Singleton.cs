/*
 * Gives each component type T one shared instance: Instance returns the cached object, otherwise
 * the first T found in the scene, otherwise a new GameObject with a T that survives scene loads.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    public static bool isQuitting { get; private set; }

    private static T _instance;
    private static object _lock = new object();

    public static T Instance {
        get {
            // isQuitting is never cleared, so once set every later call for this T returns null.
            if (isQuitting) {
                return null;
            }

            if (Singleton<T>._instance != null) {
                return Singleton<T>._instance;
            }

            // The second check inside the lock stops two threads from both creating an instance.
            lock (_lock) {
                if (Singleton<T>._instance != null) {
                    return Singleton<T>._instance;
                }

                T[] instances = FindObjectsOfType<T>();
                if (null != instances && instances.Length > 0) {
                    Singleton<T>._instance = instances[0];
                    return Singleton<T>._instance;
                }

                var go = new GameObject();
                Singleton<T>._instance = go.AddComponent<T>();
                go.name = typeof(T).ToString();
                DontDestroyOnLoad(go);

                return Singleton<T>._instance;
            }
        }
    }

    /// <summary>
    /// Destroying any component of this Singleton&lt;T&gt; type sets the flag for its T.
    /// </summary>
    public void OnDestroy() {
        isQuitting = true;
    }
}
