/*
 * Shows a text label above a transform for a set time and then asks FeedbackManager to remove it.
 * init resets the timer and must run before Update, which uses the cached transform.
 */
using UnityEngine;

public class Feedback : MonoBehaviour
{
    public UILabel m_Label;
    public float mTimeVisible = 2f;

    private Transform m_TransformRef;
    private Vector3 m_Offset = new Vector3(0f, 2.75f, 0f);
    private float mTimeDone;

    private Transform _transform;

    private void Update()
    {
        this.mTimeDone += Time.deltaTime;

        if (this.m_TransformRef != null)
        {
            this._transform.position = this.m_TransformRef.position + this.m_Offset;
        }

        // With the default of 2, removal is requested from the first frame at which two seconds
        // have built up.
        if (this.mTimeDone >= this.mTimeVisible)
        {
            Singleton<FeedbackManager>.Instance.removeFeedback(this);
        }
    }

    public void init(Transform _tr, FeedbackManager.FeedbackType _type, string _text)
    {
        this.mTimeDone = 0f;

        this._transform = transform;

        this.m_TransformRef = _tr;
        transform.position = this.m_TransformRef.position + this.m_Offset;

        if (m_Label != null)
        {
            m_Label.text = _text;
        }

        this._transform.localEulerAngles = CameraController.Instance._transform.localEulerAngles;
    }
}
