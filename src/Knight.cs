/*
 * Drives the knight riding the player's horse. Clicks and holds come in through OnClickAttack,
 * OnHoldAttack and Interact, which either start an attack at once or move the horse and arm an
 * auto target. Update checks that auto target each frame. AttackStart registers Attack and
 * AttackEnd as animation events, so damage and interactions happen mid-swing. AttackEnd either
 * restarts the attack or clears the target. m_IsAttacking is the shared lock: it blocks new
 * attacks and hurt reactions, and it pauses the state-driven animation in UpdateMecanim.
 */
using UnityEngine;

public class Knight : MonoBehaviour {
	/// <summary>
	/// Compared with squared distance, so the attack reach is about 4.47 units.
	/// </summary>
	private const float m_EnemyAttackSqrDist = 20f;
	
	private Transform 			m_Transform;
	private MecanimControl 		m_Mecanim;
	
	private float 				m_CurMovingAnimParam;
	/// <summary>
	/// Target set by StartAutoInteract; Update interacts once the horse is within its range.
	/// </summary>
	public InteractiveObject 	m_AutoInteractWith;
	/// <summary>
	/// Pending interaction, run by the Attack event and cleared by AttackEnd.
	/// </summary>
	private InteractiveObject	m_CurrentInteractWith = null;
	
	/// <summary>
	/// Enemy the horse is moving toward; Update attacks it once it is in reach.
	/// </summary>
	public GameObject 			m_AutoEnemyAttack;
	/// <summary>
	/// Enemy of the current swing; the Attack event damages it and AttackEnd keeps or clears it.
	/// </summary>
	public GameObject 			m_CurrenEnemyAttack = null;
	private bool				m_IsHurt = false;	
	private bool				m_IsAttacking = false;
	
	private bool				m_IsDead = false;
	private bool				m_bAutoAttack = false;
	
	private PlayerController 	m_Horse;
    private float mAttackJamSafetyTimer = 0;
	
	public PlayerController Horse { get { return m_Horse; } set { m_Horse = value; } }

	void Awake() {
		m_IsDead = false;
		m_Transform = transform;
		m_Mecanim = gameObject.GetComponentInChildren<MecanimControl>();
		
		m_Mecanim.m_Anim.SetBool("isDead", false);
	}
	
	void Update() {
		UpdateMecanimValues();
		UpdateMecanim();
		
		
		
		// used to track enemies
		if (m_AutoEnemyAttack != null)
		{
            // The floor marker follows a moving enemy each frame while it is being approached.
            m_Horse.m_FloorInteract.transform.position = new Vector3(m_AutoEnemyAttack.transform.position.x, m_AutoEnemyAttack.transform.position.y + 0.1f, m_AutoEnemyAttack.transform.position.z);
			// CheckToAttack also clears the auto target, so the CancelAutoEnemyAttack call below
			// only repeats it.
			if (CheckToAttack(m_AutoEnemyAttack)) {
				m_Horse.StopMovement();
				CancelAutoEnemyAttack();
			}
		} else if(m_CurrenEnemyAttack != null)
        {
            m_Horse.m_FloorInteract.transform.position = new Vector3(m_CurrenEnemyAttack.transform.position.x, m_CurrenEnemyAttack.transform.position.y + 0.1f, m_CurrenEnemyAttack.transform.position.z);
        }
		
		// used for interactive objects
		if (m_AutoInteractWith != null && m_AutoInteractWith.IsInRange(m_Horse._transform.position)) {
			Interact(m_AutoInteractWith);
			CancelAutoInteract();
		}
        // An attack normally ends through the AttackEnd event; this timer covers the case where
        // that event never fires.
        if (m_IsAttacking)
        {
            // Reset to zero in AttackStart, so after 2 seconds of one attack the lock is released.
            mAttackJamSafetyTimer += Time.deltaTime;
            // failsafe if player gets stuck while attacking, and can't receive knockback
            if (mAttackJamSafetyTimer > 2)
            {
                m_IsAttacking = false;
            }
        }
	}

	public void CancelAutoEnemyAttack() {
		m_AutoEnemyAttack = null;
	}
	
	public void CancelAutoInteract() {
		m_AutoInteractWith = null;
	}
	
	public void StartAutoEnemyAttack(GameObject oEnemy) {
		m_AutoEnemyAttack = oEnemy;
		
		m_Horse.m_FloorInteract.SetActive(true);
        m_Horse.m_FloorInteract.transform.position = new Vector3(oEnemy.transform.position.x, oEnemy.transform.position.y + 0.1f, oEnemy.transform.position.z);
		m_Horse.m_FloorMarker.SetActive(false);
		
		m_Horse.m_FloorInteract.animation.Play("fxInteractiveMarkerAttack");
    }

    public void StartAutoInteract(InteractiveObject oInteract)
    {
        m_AutoInteractWith = oInteract;

        m_Horse.m_FloorInteract.SetActive(true);
        m_Horse.m_FloorInteract.transform.position = new Vector3(oInteract.transform.position.x, oInteract.transform.position.y + 0.1f, oInteract.transform.position.z);
        m_Horse.m_FloorMarker.SetActive(false);

        // Doors show the attack marker while any of the blue, red or yellow key counters is still
        // zero, and the action marker once all three are held.
        if (oInteract.m_Type == InteractiveObject.Type.door) {
            if (Singleton<LevelBuilder>.Instance.oPlayer.KeyBlue == 0 || Singleton<LevelBuilder>.Instance.oPlayer.KeyRed == 0 || Singleton<LevelBuilder>.Instance.oPlayer.KeyYellow == 0)
                m_Horse.m_FloorInteract.animation.Play("fxInteractiveMarkerAttack");
            else
                m_Horse.m_FloorInteract.animation.Play("fxInteractiveMarkerAction");
        }
        else
            m_Horse.m_FloorInteract.animation.Play("fxInteractiveMarkerAction");
    }
	
	private bool IsInEnemyRange(GameObject i_Enemy) {
		return (i_Enemy.transform.position - transform.position).sqrMagnitude <= m_EnemyAttackSqrDist;
	}
    /**
     * Used for initializing the attack & play fx 
     * 
     * @param GameObject i_GameObj - object that hero attack 
    **/
    private void AttackStart(GameObject i_GameObj) {
		if (!m_IsAttacking) {
			m_IsAttacking = true;
            mAttackJamSafetyTimer = 0;
			// The events on the Attack state run Attack at point 0.4 and AttackEnd at point 1.
			m_Mecanim.AddEvent((int)chaKnight_Controller.Base_Layer.Attack, 0.4f, 0, Attack, true);
			m_Mecanim.AddEvent((int)chaKnight_Controller.Base_Layer.Attack, 1f, 0, AttackEnd, true);
			
			Vector3 aDirVector = i_GameObj.transform.position - m_Horse._transform.position;
			// If the target is behind the horse, the horse turns to face it first. The left/right
			// value is then measured against the new facing and comes out near zero.
			bool aIsInfront = Vector3.Dot(aDirVector.normalized, m_Horse._transform.forward) > 0f;
			if (!aIsInfront)
				m_Horse._transform.LookAt(i_GameObj.transform.position);
			// Positive means the target lies to the horse's right and negative to its left; it
			// drives the attack direction blend.
			float aLeftRight = Vector3.Dot(aDirVector.normalized, m_Horse._transform.right);
			
			m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Attack);
			m_Mecanim.m_Anim.SetFloat("knightAttackDir", aLeftRight);
			// Double speed only while attacking; AttackEnd sets it back to 1.
			m_Mecanim.m_Anim.speed = 2.0f;

			Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pl_pmk_sword, gameObject);
			
			m_Horse.m_FloorInteract.SetActive(true);
			m_Horse.m_FloorInteract.transform.position = new Vector3(i_GameObj.transform.position.x, i_GameObj.transform.position.y+0.1f, i_GameObj.transform.position.z);
			m_Horse.m_FloorMarker.SetActive(false);
			// Targets with a MovingObject get the attack marker; anything else, such as an
			// interactive object, gets the action marker.
			if (i_GameObj.GetComponent<MovingObject>())
				m_Horse.m_FloorInteract.animation.Play("fxInteractiveMarkerAttack");
			else
				m_Horse.m_FloorInteract.animation.Play("fxInteractiveMarkerAction");
		}
	}
	
	private void Attack(int i_Type) {
		m_Horse.m_SlashFx.Play();
		m_Horse.m_SlashScript.LookAtCamera();
		// Range is checked again at strike time, so an enemy that moved out of reach during the
		// swing takes no damage.
		if (m_CurrenEnemyAttack != null && IsInEnemyRange(m_CurrenEnemyAttack)) {
			MovingObject aEnemy = m_CurrenEnemyAttack.GetComponent<MovingObject>();
			if (aEnemy != null && aEnemy.m_HP > 0) {
				m_Horse.SetDamageBarEnemy(aEnemy);
				aEnemy.Hurt(m_Horse.m_AttackPower, m_Transform.position);
                
                Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pl_pmk_hit, gameObject);
			}
		}
		
		// Interactions start through AttackStart, so DoInteraction runs at the same point of the
		// swing as the damage.
		if (m_CurrentInteractWith != null) {
			m_CurrentInteractWith.DoInteraction();
			m_CurrentInteractWith = null;
		}
	}
	
	private void AttackEnd(int i_Type) {
		m_IsAttacking = false;
		m_CurrentInteractWith = null;
		bool aStopAttacking = true;
		// Keeps attacking only while the current enemy still has HP. It returns to Idle and calls
		// ReAttack by name after 0.05 seconds, so the method name string must match ReAttack.
		if (m_bAutoAttack && m_CurrenEnemyAttack != null) {
			MovingObject aEnemy = m_CurrenEnemyAttack.GetComponent<MovingObject>();
			if (aEnemy.m_HP > 0) {
				aStopAttacking = false;
				m_Mecanim.m_Anim.speed = 1.0f;
				m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Idle);
				Invoke("ReAttack", 0.05f);
			}
		}
		
		if (aStopAttacking) {
			m_CurrenEnemyAttack = null;
			m_Mecanim.m_Anim.speed = 1.0f;
			m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Idle);
			
			// The floor marker is hidden only when the attack chain stops.
			m_Horse.m_FloorInteract.SetActive(false);
		}
	}
	
	void ReAttack() {
		AttackStart(m_CurrenEnemyAttack);
	}
	
	public bool CheckToAttack(GameObject i_Enemy) { 
		// Succeeds only with a non-null enemy within reach and no attack running; it then replaces
		// any auto target with this enemy.
		if (i_Enemy != null && CanAttack() && IsInEnemyRange(i_Enemy)) {
			CancelAutoEnemyAttack();
			
			m_CurrenEnemyAttack = i_Enemy;
			AttackStart(m_CurrenEnemyAttack);
			return true;
		}
		return false;
	}
	
	private bool CanAttack() {
		return !m_IsAttacking;
	}
	
	public bool IsBlocking() {
		int aCurState = m_Mecanim.GetCurrentState();
		return aCurState == (int)chaKnight_Controller.Base_Layer.Block_Loop;
	}
	
	public void HurtStart(float i_Side) {
        // Hurt reactions are ignored during an attack, so a swing is not interrupted.
        if (!m_IsAttacking)
        {
            Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pl_pmk_hurt, gameObject);
            m_Mecanim.AddEvent((int)chaKnight_Controller.Base_Layer.Hurt, 0.8f, 0, HurtEnd, true);
            m_IsHurt = true;
            m_Mecanim.m_Anim.SetFloat("knightHurtDir", i_Side);
            m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Hurt);
        }
	}
	
	public void DeadStart(float i_Side) {
		if (!m_IsDead) {
            Debug.Log("PLAY DEAD");
            Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pl_pmk_hurt, gameObject);
			m_Mecanim.m_Anim.SetFloat("knightHurtDir", i_Side);
			m_Mecanim.m_Anim.SetBool("isDead", true);
			m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Death);
		}
		// Set even when already dead, so a second call only repeats the flag and never replays the
		// death animation.
		m_IsDead = true;
	}
	
	private void HurtEnd(int i_Type) {
		m_IsHurt = false;
		// Once dead, finishing a hurt animation does not return the knight to Idle.
		if (!m_IsDead)
			m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Idle);
	}
	
	public void Interact(InteractiveObject i_InteractWith) {
		if (CanAttack()) {
			// Out of range, the horse is sent to a point on the flat line toward the object, at
			// 0.75 of the interact range from it. Example: a range of 0.5 stops it 0.375 away,
			// inside the circle IsInRange tests when heights match.
			if (i_InteractWith.IsInRange(m_Horse._transform.position)) {
				m_CurrentInteractWith = i_InteractWith;
                AttackStart(i_InteractWith.gameObject);
			} else {
				Vector3 aDirVector = i_InteractWith._transform.position - m_Horse._transform.position;
				aDirVector.y = 0.0f;
				Vector3 aNewPos = i_InteractWith._transform.position - aDirVector.normalized * (i_InteractWith.m_InteractRange * 0.75f);
				m_Horse.MoveTo(aNewPos, true);
				
				StartAutoInteract(i_InteractWith);
			}
		}
	}
	
	public void OnClickAttack(GameObject i_Enemy) {
		if (i_Enemy != null) {
			// In reach, it attacks at once. Otherwise, if no attack is running, it rides toward
			// the enemy and Update attacks it on arrival.
			if (IsInEnemyRange(i_Enemy)) {
				CheckToAttack(i_Enemy);
			} else if (!m_IsAttacking) {
				m_Horse.MoveTo(i_Enemy.transform.position, false);
				
				StartAutoEnemyAttack(i_Enemy);
			}
		}
	}
	
	/// <summary>
	/// Unlike a click, a hold never moves the horse; it attacks only when the enemy is already in
	/// reach.
	/// </summary>
	public void OnHoldAttack(GameObject i_Enemy) {
		CheckToAttack(i_Enemy);
	}

	public void Celebration()
	{
		m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Success);
	}
	
	private void UpdateMecanim() {
		// Hurt and attack animations are not overridden by the movement state until they end.
		if (m_IsHurt || m_IsAttacking)
			return;
		switch (m_Horse.CurrentState) {
		case PlayerController.States.idle: 
			if (m_Mecanim.GetCurrentState() != (int)chaKnight_Controller.Base_Layer.Idle) {
				m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Idle);
			} break;
		case PlayerController.States.moving: 
			if (m_Mecanim.GetCurrentState() != (int)chaKnight_Controller.Base_Layer.movement) {
				m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.movement);
			} break;
		case PlayerController.States.charge: 
			if (m_Mecanim.GetCurrentState() != (int)chaKnight_Controller.Base_Layer.Joust_Loop) {
				m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Joust_Loop);
			} break;
		case PlayerController.States.holding: 
			if (m_Mecanim.GetCurrentState() != (int)chaKnight_Controller.Base_Layer.Block_Loop) {
				m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Block_Loop);
				// The block direction is set only when entering the block state.
				m_Mecanim.m_Anim.SetFloat("knightBlockDir", 1);
			} break;
		case PlayerController.States.success: 
			if (m_Mecanim.GetCurrentState() != (int)chaKnight_Controller.Base_Layer.Success) {
				m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Success);
			} break;
		case PlayerController.States.fail: 
			if (m_Mecanim.GetCurrentState() != (int)chaKnight_Controller.Base_Layer.Fail) {
				m_Mecanim.SetTarget((int)chaKnight_Controller.Base_Layer.Fail);
			} break;
		}
	}
	
	private void UpdateMecanimValues() {
		m_Mecanim.m_Anim.SetFloat("knightMoveDir", m_Horse.CurrentDirAnimSpeed);
		m_Mecanim.m_Anim.SetFloat("knightMoveSpeed", m_Horse.CurrentMoveAnimSpeed);
	}
}
