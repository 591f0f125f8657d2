/*
 * Follows a target from an offset of (-11, 20, -11) scaled by a zoom factor, easing x and z and
 * snapping the height in each LateUpdate. In normal mode it reads pinch zoom, pans, and keeps the
 * ApplicationManager transform above the target. ForcePan, ForceZoom and CelebrationZoom start
 * timed sequences that take over LateUpdate until they end, and a forced pan also pauses gameplay
 * and input. The static Instance is set in Awake, so it is null before that.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

    #region UnityCode

    [HideInInspector]
    public Transform _transform;
    private Transform m_Target;
    private float mDistanceX;
    private float mDistanceZ;
    /// <summary>
    /// The camera's goal is the target plus this offset times mCurrentZoom, so a larger zoom value
    /// puts the camera farther away.
    /// </summary>
    private Vector3 oOffset = new Vector3(-11.0f, 20.0f, -11.0f);
    private Vector3 oCamPos;
    private static CameraController m_Instance;

    private float mCurrentZoom = 1.0f;
    private float mMinZoom = 0.6f;
    private float mMaxZoom = 1.3f;
    private float mZoomSpeed = 0.1f;
    private float mPanSpeed = 2.5f;

    //dynamic scene parts
    private Transform oApplicationManager;
    private Vector3 oApplicationManagerPos;

    private float mDifferenceZoom;
    private bool bForceZoom;
    private float mTimeZoomed;
    private float mTimeToZoom;
    private float mSavedZoom;
    private bool bForceLookAt;

    private bool bForcePan;
    private float mTimePanDone;
    private float mTimePanTODO;
    private Transform mSavedTrans;

    /// <summary>
    /// When false, normal mode stops moving the camera but still moves the ApplicationManager
    /// transform.
    /// </summary>
    private bool m_IsPanning = true;
    public static CameraController Instance
    {
        get
        {
            return m_Instance;
        }
    }

    public bool IsPanning
    {
        get
        {
            return m_IsPanning;
        }
        set
        {
            m_IsPanning = value;
        }
    }

    // Use this for initialization
    void Awake() {
        m_Instance = this;
        _transform = transform;
        IsPanning = true;
        oApplicationManager = Singleton<ApplicationManager>.Instance.transform;
    }

    #endregion

    #region Code

    public void SetTarget(Transform _tr)
    {
        m_Target = _tr;
        // Snaps straight to the new target instead of easing. It then places the
        // ApplicationManager at the unscaled offset height above the target, facing it.
        _transform.position = m_Target.position + oOffset * mCurrentZoom;

        oApplicationManagerPos = m_Target.position;
        oApplicationManagerPos.y = m_Target.position.y + oOffset.y;
        oApplicationManager.position = oApplicationManagerPos;
        oApplicationManager.LookAt(m_Target.position);
    }

    public void CelebrationZoom(float _TimeZoomed)
    {
        bForceZoom = true;
        mTimeZoomed = 0.0f;
        mTimeToZoom = _TimeZoomed;
        mSavedZoom = mCurrentZoom;

        // Lets the zoom ease closer than the pinch minimum of 0.6. With the x and z offsets
        // zeroed, the camera sits directly above the end-sequence point, and LateUpdate turns it
        // to face the end target.
        mMinZoom = 0.1f;

        m_Target = Singleton<LevelBuilder>.Instance.oPlayer.m_EndCamSequence.transform; 
        oOffset.x = 0;
        oOffset.z = 0;
        bForceLookAt = true;

        camera.nearClipPlane = 2.75f;
    }

    public void ForceZoom(float _TimeZoomed)
    {
        bForceZoom = true;
        mTimeZoomed = 0.0f;
        mTimeToZoom = _TimeZoomed;
        mSavedZoom = mCurrentZoom;
    }

    public void ForcePan(float _TimePan, Transform _tempTransform)
    {                          
        bForcePan = true;
        mTimePanDone = 0.0f;
        mTimePanTODO = _TimePan;
        mSavedTrans = m_Target;
        m_Target = _tempTransform;

        // Gameplay and input stay off until LateUpdate ends the pan. The camera follows the
        // temporary target for _TimePan seconds, then the saved target for one more second.
        Singleton<GameplayManager>.Instance.IsGamePaused = true;
        Singleton<InputManager>.Instance.DetectionEnable = false;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Forced pan is checked before forced zoom, so if both are set the zoom timer waits.
        if (!bForceZoom && !bForcePan)
        {
            DetectInput();

            if (m_Target != null && IsPanning)
            {
                PanTotarget();
            }

            if (m_Target != null)
            {
                oApplicationManagerPos = m_Target.position;
                oApplicationManagerPos.y = m_Target.position.y + oOffset.y;
                oApplicationManager.position = oApplicationManagerPos;
            }
        }
        else if (bForcePan)
        {
            mTimePanDone += Time.deltaTime;
            // While time remains, m_Target stays the temporary transform.
            if (mTimePanDone < mTimePanTODO)
            {

            }
            else if (mTimePanDone < mTimePanTODO + 1.0f)
            {
                m_Target = mSavedTrans;
            }
            else
            {
                bForcePan = false;
                Singleton<GameplayManager>.Instance.IsGamePaused = false;
                Singleton<InputManager>.Instance.DetectionEnable = true;
            }

            if (m_Target != null)
            {
                PanTotarget();
            }
        }
        else if (bForceZoom)
        {
            mTimeZoomed += Time.deltaTime;

            // Each frame removes a tenth of the gap to mMinZoom: easing from 1.0 toward 0.6 gives
            // 0.96, then 0.924. For the next second it eases back toward the saved zoom the same
            // way, and the force ends wherever the value has reached.
            if (mTimeZoomed < mTimeToZoom)
            {
                mDifferenceZoom = mCurrentZoom - mMinZoom;
                mCurrentZoom -= mDifferenceZoom / 10.0f;
                if (mCurrentZoom < mMinZoom)
                {
                    mCurrentZoom = mMinZoom;
                }
            }
            else if (mTimeZoomed < mTimeToZoom + 1.0f)
            {
                mDifferenceZoom = mSavedZoom - mCurrentZoom;
                mCurrentZoom += mDifferenceZoom / 10.0f;
                if (mCurrentZoom > mSavedZoom)
                {
                    mCurrentZoom = mSavedZoom;
                }
            }
            else
            {
                bForceZoom = false;
            }

            if (m_Target != null)
            {
                PanTotarget();
            }

            if (bForceLookAt)
            {
                transform.LookAt(Singleton<LevelBuilder>.Instance.oPlayer.m_EndCamSequenceTarget.transform); 
            }
        }
    }

    void PanTotarget()
    {
        mDistanceX = m_Target.position.x + oOffset.x * mCurrentZoom - _transform.position.x;
        mDistanceZ = m_Target.position.z + oOffset.z * mCurrentZoom - _transform.position.z;

        oCamPos.y = m_Target.position.y + oOffset.y * mCurrentZoom;
        {
            // A forced pan closes a tenth of the remaining x/z gap per frame, and normal panning
            // closes 1/2.5 of it, so a 5-unit gap shrinks by 0.5 or by 2.
            mPanSpeed = 2.5f;
            if (bForcePan)
            {
                mPanSpeed = 10.0f;
            }

            oCamPos.x = _transform.position.x + mDistanceX / mPanSpeed;
            oCamPos.z = _transform.position.z + mDistanceZ / mPanSpeed;
            _transform.position = oCamPos;
        }
    }

    void DetectInput()
    {
        if (Singleton<GameplayManager>.Instance.IsGameStarted)
        {
            if (Input.touchCount >= 2)
            {
                // get Touch
                Touch oFirstFinger = Input.GetTouch(0);
                Touch oSecondFinger = Input.GetTouch(1);

                // Get finger distance at this frame
                float fCurFingerDist = Vector2.Distance(oFirstFinger.position, oSecondFinger.position);
                // Get finger distance at the last frame
                float fLastFingerDist = Vector2.Distance(oFirstFinger.position - oFirstFinger.deltaPosition, oSecondFinger.position - oSecondFinger.deltaPosition);

                // compare
                float fDistDelta = fCurFingerDist - fLastFingerDist;
                // Changes in finger distance within 2 pixels are ignored. Pinching in gives a
                // negative delta and raises the zoom factor, which moves the camera out: a delta
                // of -10 at 0.02 s adds 0.02. The result is clamped to mMinZoom..mMaxZoom.
                if (fDistDelta < -2.0f)
                {
                    mCurrentZoom -= Time.deltaTime * mZoomSpeed * fDistDelta;
                    mCurrentZoom = Mathf.Clamp(mCurrentZoom, mMinZoom, mMaxZoom);
                }
                if (fDistDelta > 2.0f)
                {
                    mCurrentZoom -= Time.deltaTime * mZoomSpeed * fDistDelta;
                    mCurrentZoom = Mathf.Clamp(mCurrentZoom, mMinZoom, mMaxZoom);
                }
            }
        }
    }

    #endregion
}
