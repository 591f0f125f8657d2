/*
 * Singleton component whose Start is empty. It hides the base m_DontDestroyOnLoad flag with a
 * field set to false.
 */
using UnityEngine;

public class ExpeditionManager : Singleton<ExpeditionManager>
{    
    protected new static bool m_DontDestroyOnLoad = false;

    void Start()
    {
       
    }
}
