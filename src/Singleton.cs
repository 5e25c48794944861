using UnityEngine;

/// <summary>
/// Base of the managers: Instance is the scene's live instance, set in Awake or found on first use.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
            }

            return s_Instance;
        }
    }

    protected virtual void Awake()
    {
        s_Instance = this as T;
    }
}
