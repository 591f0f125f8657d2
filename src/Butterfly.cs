/*
 * A butterfly companion that shows the variant chosen by the equipped accessory and drifts toward
 * a target point on the player each frame.
 */
using UnityEngine;

public class Butterfly : MonoBehaviour {
	
	public Transform m_RotateTransform;
	float m_DistanceBuffer = 2.5f;
	Vector3 m_Pos = Vector3.zero;
	Transform m_Target;
	Transform _transform;
    float mDistanceX;
    float mDistanceZ;

	public Transform[] mButterflyType;
	public Transform[] mButterflyFx;

	// Use this for initialization
	public void Start () 
	{
		_transform = transform;
		SetType();
		m_Target = Singleton<LevelBuilder>.Instance.oPlayer.m_ButterflyTarget.transform;
	}

	public void Update()
	{
		PanTotarget();
	}

	private void SetType()
	{
		foreach(Transform tr in mButterflyType)
		{
			tr.gameObject.SetActive(false);
		}
		
		foreach(Transform tr in mButterflyFx)
		{
			tr.gameObject.SetActive(false);
		}
		
		// The accessory index selects both the model and its effect, so both arrays need an entry
		// for that value. The effect appears only outside low mode.
		int mType = Singleton<EquipmentManager>.Instance.m_Equip_Accessory;
	
		mButterflyType[mType].gameObject.SetActive(true);

	    if (!ShaderManager.Instance.bLowMode)
	    {
            mButterflyFx[mType].gameObject.SetActive(true);
            mButterflyFx[mType].GetComponentInChildren<FaceCamera>().LookAtCamera();
	    }
	}
	
	private void PanTotarget()
    {
       	mDistanceX = m_Target.position.x- _transform.position.x;
        mDistanceZ = m_Target.position.z - _transform.position.z;

        // Each frame it moves a twentieth of the horizontal gap, not scaled by time, until the x
        // plus z distance is 0.1 or less. A gap of 10 moves 0.5, and the height snaps to the
        // target.
        if (Mathf.Abs(mDistanceX) + Mathf.Abs(mDistanceZ) > 0.1f)
        {
            m_Pos.x = _transform.position.x + mDistanceX / 20;
            m_Pos.y = m_Target.position.y;
            m_Pos.z = _transform.position.z + mDistanceZ / 20;
            _transform.position = m_Pos;

			m_RotateTransform.LookAt(m_Target);
        }
    }
	
}
