using UnityEngine;

/// <summary>
/// Singleton design pattern
/// </summary>

// Enforce that T derives from MonoBehaviour.
public class PseudoSingleton<T> : MonoBehaviour where T : MonoBehaviour {
    private static T _instance;

    /// <summary>
    /// Null until some instance's Awake runs, and null again after that instance is destroyed.
    /// Callers check for null.
    /// </summary>
    public static T instance {
        get { return _instance; }
        set { _instance = value; }
    }

    /// <summary>
    /// The first instance wins. A later duplicate removes only its own component, not its
    /// GameObject.
    /// </summary>
    public void Awake() {
        if (_instance != null && instance != this) {
            Destroy(this);
            return;
        }

        _instance = this as T;
    }

    /// <summary>
    /// When Unity quits, it destroys objects in a random order.
    /// In principle, a Singleton is only destroyed when application quits.
    /// If any script calls Instance after it have been destroyed, 
    ///   it will create a buggy ghost object that will stay on the Editor scene
    ///   even after stopping playing the Application. Really bad!
    /// So, this was made to be sure we're not creating that buggy ghost object.
    /// </summary>
    private void OnDestroy() {
        if (this == _instance) {
            _instance = null;
        }
    }
}
