using UnityEngine;

/// <summary>
/// Turns the object to face the main camera.
/// </summary>
public class FaceCamera : MonoBehaviour
{
    public void LookAtCamera()
    {
        if (Camera.main != null)
        {
            transform.rotation = Camera.main.transform.rotation;
        }
    }
}
