/*
 * Destroys this effect object on load when ShaderManager reports low mode.
 */
using UnityEngine;

public class FxKiller : MonoBehaviour {
    void Awake()
    {
        if (ShaderManager.Instance != null && ShaderManager.Instance.bLowMode)
        {
            Destroy(gameObject);
        }
    }
}
