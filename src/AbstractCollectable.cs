/*
 * Spins a collectable about its local Y axis every frame and holds its score value; subclasses can
 * override Awake and DoCollect.
 */
using UnityEngine;

public class AbstractCollectable : MonoBehaviour
{
    [HideInInspector]
    public Transform _transform;
    [HideInInspector]
    public Vector3 _rotation;

    public int m_ScoreValue = 100;
    public bool m_DoRotate = true;

    public virtual void Awake()
    {
        this._transform = transform;
        this._rotation = this._transform.localEulerAngles;
    }

    public virtual void DoCollect(int _value)
    {
        
    }

    private void Update()
    {
        if (this.m_DoRotate == true)
        {
            // Adds one degree per frame, so the spin speed follows the frame rate.
            this._rotation.y += 1.0f;

            this._transform.localEulerAngles = this._rotation;
        }
    }
}
