using UnityEngine;

/// <summary>
/// One instance per type, reached through Instance. Only a type that sets m_DontDestroyOnLoad
/// before base.Awake is kept across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static bool m_DontDestroyOnLoad = false;

    private static T m_Instance;

    public static T Instance
    {
        get { return m_Instance; }
    }

    public virtual void Awake()
    {
        m_Instance = this as T;

        if (m_DontDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    public virtual void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }
}
