/*
 * Keeps one shared component of type T: Instantiate finds a loaded T or creates one on a new
 * persistent GameObject, and Awake claims the first instance that wakes, so Init runs once for the
 * claimed instance.
 */
using System.Linq;
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    public static T instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Entry Point
    /// </summary>
    public static void Instantiate()
    {
        if (ReferenceEquals(_instance, null))
        {
            // Try to find the base instance
            _instance = Resources.FindObjectsOfTypeAll(typeof(T)).SingleOrDefault() as T; 

            // Still could not find it? create it!
            if (_instance == null)
            {
                // Adding T here runs its Awake, which claims the instance and calls Init, so this
                // branch needs no explicit Init call.
                _instance = new GameObject(typeof(MonoSingleton<T>).ToString(), typeof(T)).GetComponent<T>();
                DontDestroyOnLoad(_instance);
            } 
            else
            {
                _instance.Init();
            }
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = (T)this;
            _instance.Init();
        }
    }

    public virtual void Init()
    {
    }
}
