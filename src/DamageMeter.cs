/*
 * Shows a health bar above a moving object and eases the displayed fraction down toward the
 * target's HP ratio. init binds the meter to a single target and writes itself into that target's
 * m_DamageMeter, clearing the link on the previous target. Update follows the transform while
 * active and turns off once that transform is gone.
 */
using UnityEngine;

public class DamageMeter : MonoBehaviour
{
    public UISlider oSlider;
    [HideInInspector]
    public MovingObject oTargetObject;

    private Transform m_TransformRef;
    private Vector3 m_Offset = new Vector3(0f, 3.2f, 0f);
    private float mDropSpeed = 0.02f;
    private float mCurrentHP;
    private float mShownHP;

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

            // Setting this to true shows the object, but setting it to false does not hide it;
            // Update hides it on the next frame.
            if (this.bActive == true)
            {
                this._go.SetActive(this.bActive);
            }
        }
    }

    private void Update()
    {
        if (this.bActive == true)
	    {
            if (this.m_TransformRef != null)
	        {
                this._transform.position = this.m_TransformRef.position + this.m_Offset;

                this.mCurrentHP = this.oTargetObject.m_HP / this.oTargetObject.m_MaxHP;
                // Eases down by 0.02 each frame: going from 0.5 to 0.43 takes four frames, and the
                // last frame is clamped to the target.
                if (this.mShownHP > this.mCurrentHP)
                {
                    this.mShownHP -= mDropSpeed;
                    if (this.mShownHP < this.mCurrentHP)
                    {
                        this.mShownHP = this.mCurrentHP;
                    }
                }
                this.oSlider.value = this.mShownHP;
	        }
            else
            {
                // The followed transform has been destroyed, so the meter switches itself off.
                this.Active = false;
            }
	    }
        else
        {
            if (this._go)
            {
                this._go.SetActive(false);
            }
        }
    }

    public void init(Transform _tr, MovingObject _movingObj)
    {
        // Binding to the same object again does nothing, so repeated calls don't reset the
        // displayed value.
        if (this.oTargetObject != _movingObj)
        {
            if (this.oTargetObject != null)
            {
                this.oTargetObject.m_DamageMeter = null;
            }
            this.oTargetObject = _movingObj;
            this.oTargetObject.m_DamageMeter = this;

            this.mCurrentHP = this.oTargetObject.m_HP / this.oTargetObject.m_MaxHP;
            this.mShownHP = this.mCurrentHP;
            this.oSlider.value = this.mShownHP;

            this._transform = transform;
            this._go = gameObject;
            this.bActive = true;
            this._go.SetActive(true);

            this.m_TransformRef = _tr;
            this._transform.position = this.m_TransformRef.position + this.m_Offset;

            this._transform.localEulerAngles = CameraController.Instance._transform.localEulerAngles;
        }
    }
}
