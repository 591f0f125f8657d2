/*
 * Shared movement and combat base for moving actors. Start calls set up a MoveData segment from
 * the current position to a target, shortened in front of obstacles hit by a raycast. The subclass
 * then calls UpdateMovingSpeed and UpdateMovement each frame to ease speed, turn and step along
 * that segment until arrival. Hurt subtracts damage from m_HP, and KnockBack pushes a rigidbody
 * away from an impulse origin.
 */
using UnityEngine;

public class MovingObject : AbstractObject {
	[HideInInspector]
	public bool bIsPlayer;
	[HideInInspector]
	public bool bIsDead;

	public Rigidbody _rigidbody;
	public float m_MaxHP;
	public int m_AttackPower;
	public int m_Defense;
    
    public float mHurtKnockback = 2;
	
	[HideInInspector]
	public MoveData m_MoveData;
	
	/// <summary>
	/// Distance below which the wanted speed starts dropping from MaxSpeed toward MinSpeed.
	/// </summary>
	private float m_WantedSpeedAtDistance = 1.0f;
	private float m_MinSpeed;
	private float m_MaxSpeed;
	private float m_CurrentSpeed;
	private float m_AccSpeed = 3.0f;
	private float m_RotateSpeed = 20.0f;
	
	[HideInInspector]
	public float 			m_HP;
	
	[HideInInspector]
	public DamageMeter		m_DamageMeter;
	
	public float WantedSpeedAtDistance { 
		get { return m_WantedSpeedAtDistance; } 
		set { m_WantedSpeedAtDistance = value; } 
	}
	
	public float AccSpeed { 
		get { return m_AccSpeed; } 
		set { m_AccSpeed = value; } 
	}
	
	public float RotateSpeed { 
		get { return m_RotateSpeed; } 
		set { m_RotateSpeed = value; } 
	}
	
	public MoveData MovementData { get { return m_MoveData;} }
	public float MinSpeed { get { return m_MinSpeed; } set { m_MinSpeed = value; } }
	public float MaxSpeed { get { return m_MaxSpeed; } set { m_MaxSpeed = value; } }
	public float CurrentSpeed { get { return m_CurrentSpeed; } set { m_CurrentSpeed = value; } }
	
	public struct MoveData {
		public Vector3 	m_From;
		public Vector3 	m_To;
		public Vector3 	m_Dir;
		public float	m_Distance;
		
		public void Setup(Vector3 i_From, Vector3 i_To) {
			m_From = i_From;
			m_To = i_To;
			// If From equals To, m_Dir is zero and m_Distance is 0.
			m_Dir = (i_To - i_From).normalized;
			m_Distance = (i_To - i_From).magnitude;
		}
	}
	
	protected bool StartMoveTo(Vector3 i_MoveTo) {
		m_MoveData.Setup(_transform.position, i_MoveTo);
		RaycastHit aRayInfo;
		// The ray starts 0.05 above the actor's position.
		Vector3 aStartPos = m_MoveData.m_From + Vector3.up * 0.05f;
		bool aRayHit = Physics.Raycast(aStartPos, m_MoveData.m_Dir, out aRayInfo, m_MoveData.m_Distance, InputManager.s_OnMove);
		if (aRayHit) {
			// The target is pulled back 0.25 in front of the hit, with the original height kept.
			// If it is still more than about 0.32 away, the shortened move goes ahead; otherwise
			// the move counts as blocked and false is returned.
			Vector3 aNewTarget = aRayInfo.point - m_MoveData.m_Dir * 0.25f;
			aNewTarget.y = i_MoveTo.y;
			float aSqrDist = (_transform.position - aNewTarget).sqrMagnitude;
			if (aSqrDist > 0.1f) {
				aRayHit = false;
				m_MoveData.Setup(_transform.position, aNewTarget);
			}
		}
		
		// Draws the ray for 2 seconds: green when a move was set up, red when blocked.
		Color m_color = aRayHit ? Color.red : Color.green;
		Debug.DrawRay (aStartPos, m_MoveData.m_Dir * m_MoveData.m_Distance, m_color, 2);
		return !aRayHit;
	}
	
	protected virtual void Awake() {
		m_HP = m_MaxHP;
	}
	
	protected void LoosePlayer() { 
		if (m_DamageMeter != null) {
			m_DamageMeter.oTargetObject = null;
			m_DamageMeter.Active = false;
			m_DamageMeter = null;
		}
	}
	
	protected bool StartChargeTo(Vector3 i_ChargeTo) {
		m_MoveData.Setup(_transform.position, i_ChargeTo);
		RaycastHit aRayInfo;
		Vector3 aStartPos = m_MoveData.m_From + Vector3.up * 0.05f;
		// Same as StartMoveTo but with the charging layer mask, and the shortened target keeps the
		// hit point's height.
		bool aRayHit = Physics.Raycast(aStartPos, m_MoveData.m_Dir, out aRayInfo, m_MoveData.m_Distance, InputManager.s_ChargingMask);
		if (aRayHit) {
			Vector3 aNewTarget = aRayInfo.point - m_MoveData.m_Dir * 0.25f;
			float aSqrDist = (_transform.position - aNewTarget).sqrMagnitude;
			if (aSqrDist > 0.1f) {
				aRayHit = false;
				m_MoveData.Setup(_transform.position, aNewTarget);
			}
		}
		
		Color m_color = aRayHit ? Color.red : Color.green;
		Debug.DrawRay (aStartPos, m_MoveData.m_Dir * m_MoveData.m_Distance, m_color, 2);
		return !aRayHit;
	}
	
	protected void ChangeMoveTo(Vector3 i_MoveTo) {
		m_MoveData.Setup(_transform.position, i_MoveTo);
	}
	
	protected void StopMoveTo() {
		CurrentSpeed = 0;
	}
	
	private bool CanMove() {
		// Movement happens only while facing within about 75 degrees of the move direction, so the
		// actor turns before it advances.
		return Vector3.Dot(_transform.forward, m_MoveData.m_Dir) >= 0.25f;
	}
	
	protected void UpdateMovingSpeed() {
		if (CanMove()) {
			float aDist = (MovementData.m_To - _transform.position).magnitude;
			aDist = Mathf.Clamp(aDist, 0.0f, WantedSpeedAtDistance);
			// Example: MinSpeed 1, MaxSpeed 5, WantedSpeedAtDistance 1 and 0.5 left gives a wanted
			// speed of 3; at 1 or more it is 5.
			float aNorm = Mathf.Clamp01(aDist / WantedSpeedAtDistance);
			float aWantedSpeed = Mathf.Lerp(MinSpeed, MaxSpeed, aNorm);
			// Eases toward the wanted speed by a fraction of Time.deltaTime times AccSpeed each
			// frame instead of jumping to it.
			m_CurrentSpeed = Mathf.Lerp(m_CurrentSpeed, aWantedSpeed, Time.deltaTime * AccSpeed);	
		}
	}
	
	protected bool UpdateMovement(bool bStopAtTarget = true) {		
		// With bStopAtTarget false, the actor does not steer toward the target and keeps its
		// current facing.
		if (bStopAtTarget) {
			UpdateLookAt(m_MoveData.m_To);
		}
        
        if (CanMove()) {
			UpdatePosition(m_MoveData.m_To);
		}
		
        Vector3 aFinalPos = m_MoveData.m_To - _transform.position;
		// Arrival means within about 0.22 of the target, or having passed it along m_Dir. The
		// method returns true while still travelling.
		bool aHasArrived = (aFinalPos.sqrMagnitude <= 0.05f) || (Vector3.Dot(m_MoveData.m_Dir, aFinalPos.normalized) <= 0f);
		UpdateTileData();
		return !aHasArrived;
	}
	
	protected void UpdatePosition(Vector3 i_FinalPos) {
		_transform.position += m_MoveData.m_Dir * (Time.deltaTime * m_CurrentSpeed);	
	}
	
	protected void UpdateLookAt(Vector3 i_LookAt) {
		if (!bIsDead) {
			Vector3 aDir = (i_LookAt - _transform.position).normalized;
			_transform.forward = Vector3.Lerp (_transform.forward, aDir, Time.deltaTime * RotateSpeed);
		}
	}
	
	public void KnockBack (Vector3 i_ObjToKnockback, Rigidbody i_Victim, Vector3 i_OriginImpulse, float i_Force)
	{	
        // The push points from the impulse origin toward the object, with magnitude i_Force
        // regardless of distance.
        Vector3 aResult = i_ObjToKnockback - i_OriginImpulse;
		i_Victim.AddForce (aResult.normalized * i_Force, ForceMode.Impulse);
	}

	public virtual void Hurt(int i_Damage, Vector3 i_Origin) {		 
		float iDamage = 0f;
		iDamage = i_Damage - m_Defense;		
		// Damage is attack minus defense, with a minimum of 1. Example: 5 against defense 3 deals
		// 2, and 3 against defense 5 deals 1.
		if (m_Defense >= i_Damage) { iDamage = 1f; }
		if(bIsPlayer) { Singleton<FeedbackManager>.Instance.addFeedback(_transform, FeedbackManager.FeedbackType.negative, "-"+iDamage.ToString()); }
		else { Singleton<FeedbackManager>.Instance.addFeedback(_transform, FeedbackManager.FeedbackType.positive, "-"+iDamage.ToString()); }
		
		// HP can go below zero here; nothing in this method reacts to reaching zero.
		m_HP -= iDamage;
	}
	
	public virtual void Dead() {}
	public virtual void ActivateNear(int _TileX, int _TileY, float _TileIndex){}
}
