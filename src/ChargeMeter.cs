/*
 * Shows a slider above a followed transform and keeps it hidden until Active is set. init must run
 * first, because it caches the transform and game object that Update and the Active setter use.
 */
using UnityEngine;

public class ChargeMeter : MonoBehaviour
{
    public UISlider oSlider;

    private Transform m_TransformRef;
    private Vector3 m_Offset = new Vector3(0f, 2.75f, 0f);

    private Transform _transform;
    private GameObject _go;
    private bool bActive;

    public bool Active
    {
        get
        {
            return this.bActive;
        }
        set
        {
            this.bActive = value;

            this._go.SetActive(this.bActive);
            Debug.Log("Set Active : " + this.bActive);
        }
    }

    private void Update()
    {
        if (this.bActive == true && this.m_TransformRef != null)
	    {
            // The meter moves only while it is active, so a hidden meter stays at its last
            // position.
            this._transform.position = this.m_TransformRef.position + this.m_Offset;
	    }
    }

    public void init(Transform _tr)
    {
        this._transform = transform;
        this._go = gameObject;
        this.bActive = false;
        this._go.SetActive(false);

        this.m_TransformRef = _tr;
        this._transform.position = this.m_TransformRef.position + this.m_Offset;

        // Copying the camera's angles turns the meter to face the camera.
        this._transform.localEulerAngles = CameraController.Instance._transform.localEulerAngles;
    }
}
