/*
 * Drives an ogre-type enemy through a StateMachine of Freeroam, Attack, ChargeSword and Death
 * states, which Update ticks only while the enemy is active and the game is unpaused. ActivateNear
 * switches the AI on or off by tile proximity. Freeroam wanders to random points and polls the
 * player's distance every few frames, moving to Attack when the player is near and the line to
 * them is clear. Attack chases and enters ChargeSword, whose Attack animation fires AttackPlayer
 * to deal damage and return to Attack. GameplayManager.SpottedByEnemies is raised on spotting and
 * lowered when Update or StateAttack_Update sends the enemy back to Freeroam, or when it dies.
 */
using UnityEngine;

//Same function of Player, but with some different routines 
public class EnemyController : MovingObject
{
    #region STATES
    //Enemy States
    public enum States {
        Freeroam,
        Attack,
        ChargeSword,
        Bash,
        Death
    }
    //Enemy Types
    public enum Types {
        NormalOgre,
        GiantOgre
    }
    #endregion
    #region PARAMETERS
    [Header("Mecanim")]
    public ParticleSystem oEmiter;
    /// <summary>
    /// Gates Update; ActivateNear sets and clears it, and a pause clears it.
    /// </summary>
    public bool bIsActive = false;
    public bool bCanCharge = false;
    public GameObject oShadow;
    public MecanimControl oMecanimEnemy;

    [Header("MOVING")]
    //Velocities in m/seg
    public Types m_Types;
    public float m_FreeroamWanted = 1.0f;
    public float m_AttackWanted = 2.0f;
    public float m_DetectRange = 1.0f;
    public float m_AttackRange = 0.1f;
    public float m_StartFreeroamRange = 1.5f;
	public float m_AttackTimeToDo = 1.0f;
	public float mStunToDo = 2.0f;
    public float m_GoldMultiplier = 1.0f;

    public Transform _HipsTr;

    //PRIVATE STUF
    StateMachine m_SM;
    float mTimeWait = 0.0f;
    float mTimeWaitToDo = 1.0f;
    float mTargetX;
    float mTargetY;
    Vector3 mTargetPosition = Vector3.zero;
    bool bIsMoving = false;
    /// <summary>
    /// Frame counter for distance polling: it advances by one per state update and a check runs
    /// once it reaches mRangeCheckTODO, so with 10 the player is sampled about every 11 frames.
    /// </summary>
    float mRangeCheck = 0.0f;
    float mRangeCheckTODO = 10.0f;
    float mRangeDistanceX;
    float mRangeDistanceZ;

    /// <summary>
    /// Seconds of stun left; while above zero StateAttack_Update only counts it down.
    /// </summary>
    float mStun = 0;
    float mAttackTime = 0;
    /// <summary>
    /// Player transform captured when ChargeSword starts; AttackPlayer and StateChargeSword_Update
    /// read it.
    /// </summary>
    Transform mAttackTarget;
    #endregion

    /** PUBLIC FUNCTIONS **/
    #region 	FUNCTIONS – INIT
    //ENABLE IA
    public override void ActivateNear(int _TileX, int _TileY, float _TileIndex) {
        // Only a caller whose tile index differs by less than 2 can change activation. A tile at
        // most one step away on both axes wakes a living, inactive enemy into Freeroam, and any
        // farther tile switches it off: indices 5 and 6 with tiles (3,4) and (5,4) deactivate it.
        float l_TempDif = Mathf.Abs(mTileIndex - _TileIndex);
        if (l_TempDif < 2) {
            float l_XDis = Mathf.Abs(_TileX - mTileX);
            float l_YDis = Mathf.Abs(_TileY - mTileY);
            if(l_XDis <= 1 && l_YDis <= 1)
            {
                if ( bIsActive == false && !bIsDead)
                {
                    bIsActive = true;
                    m_SM.SetState((int)States.Freeroam);
                }
            }else
            {
                bIsActive = false;
            }
        }
    }
    protected override void Awake() {
        base.Awake();
        // Cached because OnCollisionEnter passes it to KnockBack.
        _rigidbody = rigidbody;
        oEmiter.enableEmission = false;
        InitStateMachine();
    }

    void Start()
    {
        // Hooks AttackPlayer and HurtAnim to the Attack and Hurt animation states, so damage and
        // the return to chasing are triggered from animation, not from a state update.
        oMecanimEnemy.AddEvent((int)chaTroll_Controller.Base_Layer.Attack, 0.6f, 0, AttackPlayer);
        oMecanimEnemy.AddEvent((int)chaTroll_Controller.Base_Layer.Hurt, 0.6f, 0, HurtAnim);
    }

    void InitStateMachine() {
        m_SM = new StateMachine();

        m_SM.AddState((int)States.Freeroam);
        m_SM.AddState((int)States.ChargeSword);
        m_SM.AddState((int)States.Attack);
        m_SM.AddState((int)States.Death);

        // Only Freeroam gets an exit callback, which stops the self-rescheduling
        // FreeroamRandomSound chain.
        m_SM.AddCallback((int)States.Freeroam, StateMachine.CallbackType.LOAD, StateFreeroam_Enter);
        m_SM.AddCallback((int)States.Attack, StateMachine.CallbackType.LOAD, StateAttack_Enter);
        m_SM.AddCallback((int)States.ChargeSword, StateMachine.CallbackType.LOAD, StateChargeSword_Enter);

        m_SM.AddCallback((int)States.Freeroam, StateMachine.CallbackType.UPDATE, StateFreeroam_Update);
        m_SM.AddCallback((int)States.Attack, StateMachine.CallbackType.UPDATE, StateAttack_Update);
        m_SM.AddCallback((int)States.ChargeSword, StateMachine.CallbackType.UPDATE, StateChargeSword_Update);

        m_SM.AddCallback((int)States.Freeroam, StateMachine.CallbackType.UNLOAD, StateFreeroam_Exit);
    }
    #endregion

    #region "FUNCTIONS – UPDATE"
    void Update() {
        if (bIsActive) {
            if (!GameplayManager.Instance.IsGamePaused) {
                UpdateMovingSpeed();
                m_SM.OnUpdate();
            }
            else {
                // Pausing drops the enemy out of combat: it gives back its SpottedByEnemies count
                // if it holds one, resets to Freeroam and deactivates, so ActivateNear must wake
                // it again afterwards.
                if (m_SM.CurrentState == (int)States.Attack || m_SM.CurrentState == (int)States.ChargeSword) {
                    GameplayManager.Instance.SpottedByEnemies--;
                }

                m_SM.SetState((int)States.Freeroam);
                bIsActive = false;
                oMecanimEnemy.SetTarget((int)chaTroll_Controller.Base_Layer.Idle);
                StopRunWalk();
            }
        }
    }
    #endregion

    #region "FUNCTIONS – STATES"
    //FreeRoam
    void StateFreeroam_Enter() {
        LoosePlayer();
        mTimeWait = 0;
        // Random.Range with ints excludes 60 and the division is integer, so the first idle wait
        // is 3, 4 or 5 seconds.
        mTimeWaitToDo = Random.Range(30, 60)/10;

        MaxSpeed = m_FreeroamWanted;
        // A random starting count staggers distance checks so several enemies do not poll on the
        // same frame.
        mRangeCheck = Random.Range(0, mRangeCheckTODO);

        FreeroamRandomSound();
    }

    void FreeroamRandomSound()
    {
        // Re-arms itself every 5 to 15 seconds while alive; StateFreeroam_Exit cancels the chain
        // and each Freeroam entry starts a new one.
        if (!bIsDead)
        {
            float l_VoiceTime = Random.Range(5f, 15.0f);
            Invoke("FreeroamRandomSound", l_VoiceTime);
        }
    }

    void StateFreeroam_Exit() {
        CancelInvoke("FreeroamRandomSound");
    }
    //Attack
    void StateAttack_Enter() {
        MaxSpeed = m_AttackWanted;
        mTimeWaitToDo = 0.5f;
        mTimeWait = mTimeWaitToDo;
        mRangeCheck = Random.Range(0, mRangeCheckTODO);
        // A stunned enemy keeps its current animation; StateAttack_Update switches to Run once the
        // stun runs out.
        if (mStun <= 0)
        {
            oMecanimEnemy.SetTarget((int)chaTroll_Controller.Base_Layer.Run);
        }
    }
    //ChargeSword
    void StateChargeSword_Enter() {
        mAttackTime = 0;

        // ChargeSword has no exit test of its own: the Attack animation's event calls
        // AttackPlayer, which strikes and moves back to Attack.
        oMecanimEnemy.SetTarget((int)chaTroll_Controller.Base_Layer.Attack);
    }

    void ChangeDirection() {
        mTargetPosition = _transform.position;
        mTargetX = Random.Range(-15f, 15f);
        mTargetY = Random.Range(-15f, 15f);
        mTargetPosition.x += mTargetX;
        mTargetPosition.z += mTargetY;

        // Retries with a new random offset of up to 15 units per axis until StartMoveTo accepts a
        // target; the recursion ends only when one is accepted.
        if (!StartMoveTo(mTargetPosition)) {
            ChangeDirection();
        }
    }

    void StateFreeroam_Update() {
        mTimeWait += Time.deltaTime;
        if (mTimeWait > mTimeWaitToDo) {
            ChangeDirection();
            mTimeWait = 0;
            bIsMoving = true;
            // Later walk pauses are 2, 3 or 4 seconds by the same integer division.
            mTimeWaitToDo = Random.Range(20, 50) / 10;

            oMecanimEnemy.SetTarget((int)chaTroll_Controller.Base_Layer.Walk);
        }
        if (bIsMoving) {
            // A false result from UpdateMovement is treated as arrival and switches to Idle until
            // the next wait expires.
            if (!UpdateMovement(true)) {
                bIsMoving = false;
                oMecanimEnemy.SetTarget((int)chaTroll_Controller.Base_Layer.Idle);
            }
        }
        if (mRangeCheck++ >= mRangeCheckTODO) {
            if (!LevelBuilder.Instance.oPlayer.m_IsDead)
            {
                mRangeCheck = 0;
                mRangeDistanceX = Mathf.Abs(_transform.position.x - LevelBuilder.Instance.oPlayer._transform.position.x);
                mRangeDistanceZ = Mathf.Abs(_transform.position.z - LevelBuilder.Instance.oPlayer._transform.position.z);
                // Squared XZ distances avoid a square root. For example, offsets 0.6 and 0.8 give
                // 1.0, which meets a detect range of 1.0 and, with a clear line, spots the player.
                if (mRangeDistanceX * mRangeDistanceX + mRangeDistanceZ * mRangeDistanceZ <= m_DetectRange * m_DetectRange && WayToPlayerClear())
                {
                    // This enemy holds the count raised here until it returns to Freeroam or dies.
                    GameplayManager.Instance.SpottedByEnemies++;
                    m_SM.SetState((int)States.Attack);
                }
            }

        }
    }
    bool WayToPlayerClear()
    {
        bool l_WayClear = true;

        Vector3 l_OriginPointRay = _transform.position;
        Vector3 l_DirectionRay = LevelBuilder.Instance.oPlayer._transform.position - _transform.position;
        float l_Distance = Vector3.Distance(l_OriginPointRay, LevelBuilder.Instance.oPlayer._transform.position);

        // Any hit on the InputManager.s_ChargingMask layers between the enemy and the player's
        // position counts as blocked.
        if (Physics.Raycast(l_OriginPointRay, l_DirectionRay, l_Distance, InputManager.s_ChargingMask))
        {
            l_WayClear = false;
        }

        return l_WayClear;
    }

    void HurtAnim(int i_Type) {
        // Being hurt sends any living enemy straight into Attack.
        if (m_SM.CurrentState != (int)States.Death) {
            m_SM.SetState((int)States.Attack);
        }
    }
    //Attack Player
    void AttackPlayer(int i_Type) {
        if (m_SM.CurrentState != (int)States.Death) {
            mRangeCheck = 0;
            mRangeDistanceX = Mathf.Abs(_transform.position.x - mAttackTarget.position.x);
            mRangeDistanceZ = Mathf.Abs(_transform.position.z - mAttackTarget.position.z);
		    // The hit uses the full attack range, while ChargeSword only starts inside 0.8 of its
		    // square (about 0.89 of the range, 0.089 for the default 0.1), so the player can move
		    // a little during the swing and still be hit.
		    if( mRangeDistanceX*mRangeDistanceX + mRangeDistanceZ*mRangeDistanceZ <= m_AttackRange*m_AttackRange ) {
			    PlayerController l_PlayerController = mAttackTarget.GetComponent< PlayerController >();
			    if( l_PlayerController ) {
				    l_PlayerController.Hurt( m_AttackPower, _transform.position );
			    }
		    }
		    // Returns to Attack whether or not the hit landed, keeping its SpottedByEnemies count,
		    // so the enemy keeps chasing and can charge again.
		    m_SM.SetState( ( int )States.Attack );
	    }
    }

    void StateAttack_Update() {
	    if (mStun <= 0) {
		    if( bIsMoving ) {
			    UpdateMovement(true);
          }
          if( mRangeCheck++ >= mRangeCheckTODO ) {
              if (!LevelBuilder.Instance.oPlayer.m_IsDead)
              {
                  mRangeCheck = 0;
                  mRangeDistanceX = Mathf.Abs(_transform.position.x - LevelBuilder.Instance.oPlayer._transform.position.x);
                  mRangeDistanceZ = Mathf.Abs(_transform.position.z - LevelBuilder.Instance.oPlayer._transform.position.z);
                  // Each check has three outcomes. Being close enough with a clear line starts
                  // ChargeSword. Being at or beyond m_StartFreeroamRange gives up and roams.
                  // Anything else retargets the player's current position.
                  if (mRangeDistanceX * mRangeDistanceX + mRangeDistanceZ * mRangeDistanceZ <= m_AttackRange * m_AttackRange * 0.8f && WayToPlayerClear())
                  {
                      bIsMoving = false;
                      mAttackTarget = LevelBuilder.Instance.oPlayer._transform;
                      m_SM.SetState((int)States.ChargeSword);
                  }
                  else if (mRangeDistanceX * mRangeDistanceX + mRangeDistanceZ * mRangeDistanceZ >= m_StartFreeroamRange * m_StartFreeroamRange)
                  {
                      GameplayManager.Instance.SpottedByEnemies--;
                      oMecanimEnemy.SetTarget((int)chaTroll_Controller.Base_Layer.Idle);
                      m_SM.SetState((int)States.Freeroam);
                  }
                  else
                  {
                      StartMoveTo(LevelBuilder.Instance.oPlayer._transform.position);
                      bIsMoving = true;
                  }
              }
              else
              {
                  // Player dead: release the spotted count before roaming.
                  GameplayManager.Instance.SpottedByEnemies--;
                  oMecanimEnemy.SetTarget((int)chaTroll_Controller.Base_Layer.Idle);
                  m_SM.SetState((int)States.Freeroam);
              }
          }
	    }else
	    {
		    // While stunned, movement and polling stop; when the timer runs out the Run animation
		    // resumes and the stun particles turn off.
		    mStun -= Time.deltaTime;
		    if( mStun <= 0)
		    {
			    oMecanimEnemy.SetTarget((int)chaTroll_Controller.Base_Layer.Run);
			    oEmiter.enableEmission = false;
		    }
	    }
    }

    //ChargeSword
    void StateChargeSword_Update() {
        UpdateLookAt(mAttackTarget.transform.position);
    }
    //States Collisions
    void OnCollisionEnter(Collision collision) {
	    // Walls, interactive objects and other enemies all push the enemy back from the first
	    // contact point.
	    if (collision.gameObject.layer == LayerMask.NameToLayer("Wall") || collision.gameObject.layer == LayerMask.NameToLayer("Interactive") || collision.gameObject.layer == LayerMask.NameToLayer("Enemy")) {
		    KnockBack(_transform.position, _rigidbody, collision.contacts[0].point, 0.25f);
		    // Random.Range(10, 30)/10 is integer division, giving a pause of 1 or 2 seconds before
		    // Freeroam picks a new direction.
		    mTimeWaitToDo = Random.Range(10, 30)/10;
		    mTimeWait = 0;
		    bIsMoving = false;
            CurrentSpeed = 0;
            if (m_SM.CurrentState == (int)States.Freeroam)
            {
                oMecanimEnemy.SetTarget((int)chaTroll_Controller.Base_Layer.Idle);
            }
	    }
    }
    //Hurt
    public override void Hurt( int i_Damage, Vector3 i_Origin ) {
        // Every hit is lethal. bIsDead also stops FreeroamRandomSound from re-arming and keeps
        // ActivateNear from waking the enemy.
        bIsDead = true;
		// An int range excludes 4, so DeathRandom gets 1, 2 or 3.
		oMecanimEnemy.m_Anim.SetFloat("DeathRandom", Random.Range( 1,4 ));
        GameObject l_Potion = null;
        Vector3 l_OriginPos = _transform.localPosition;
        l_OriginPos.y += 0.25f;
        float l_HpRatio = LevelBuilder.Instance.oPlayer.m_HP / LevelBuilder.Instance.oPlayer.m_MaxHP;
        // The potion chance grows as the player loses health: a ratio of 0.5 gives 25, which beats
        // a 0–99 roll about a quarter of the time. Level 0 always drops one.
        if (Mathf.Abs(l_HpRatio - 1) * 50 > Random.Range(0,100) || ProgressionManager.Instance.m_CurrentLevel == 0)
        {
            l_Potion = Instantiate(Resources.Load("Collectable/HpPotion")) as GameObject;
            l_Potion.transform.parent = _transform.parent;
            l_Potion.transform.localPosition = l_OriginPos;

        }
        oMecanimEnemy.SetTarget((int)chaTroll_Controller.Base_Layer.Death);
        // Releases the count added when this enemy spotted the player, if it still holds it.
        if (m_SM.CurrentState == (int)States.Attack || m_SM.CurrentState == (int)States.ChargeSword) {
            GameplayManager.Instance.SpottedByEnemies--;
        }
        m_SM.SetState((int)States.Death);
        oEmiter.enableEmission = false;

        // Colliders are disabled so the body no longer collides while the vanish feedback waits
        // 1.25 seconds.
        foreach (Collider oCol in gameObject.GetComponentsInChildren<Collider>())
        {
            oCol.enabled = false;
        }
        Invoke("StopRunWalk", 1.25f);

        LevelBuilder.Instance.KillEnemy(this);
        Destroy(oShadow);
    }

    void StopRunWalk()
    {
        FeedbackManager.Instance.addFeedback(_HipsTr, FeedbackManager.FeedbackType.Vanish, string.Empty);
    }
    #endregion
}
