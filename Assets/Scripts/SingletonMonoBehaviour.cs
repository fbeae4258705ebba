/*
 * Lazily finds the one scene object of type T on first Instance access and caches it until this
 * component is destroyed.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour
    where T : MonoBehaviour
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
            return instance;
        }
    }

    void OnDestroy()
    {
        instance = null;
    }
}
