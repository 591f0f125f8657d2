/*
 * Drives a mounted knight through Freeroam, Attack, ChargeSword, Bash and Death states held in a
 * StateMachine that Update ticks only while active and unpaused. Freeroam wanders and polls the
 * player's distance. Attack chases, or moves toward the room center, until it has a clear lane
 * within range. ChargeSword then aims and winds up for m_AttackTimeToDo seconds before Bash
 * charges at m_ChargeWanted for mChargeLenght seconds. A Bash into a wall or a non-breakable
 * interactive object stuns the knight, and Attack counts the stun down. Horse and rider animators
 * get blended direction and speed every frame, even while inactive.
 */
using UnityEngine;

//Same function of Player, but with some different routines 
public class EnemyKnightController : MovingObject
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
    #endregion
    #region PARAMETERS
    [Header("Mecanim")]
    public ParticleSystem oEmiter;
    public bool bIsActive = false;
    public bool bCanCharge = false;

    [Header("SkinnedMeshRenderers for hit feedback")]
    public SkinnedMeshRenderer m_KnightRenderer;
    public SkinnedMeshRenderer m_HorseRenderer;
    public GameObject[] m_ShieldGameObjs;


    public GameObject m_ChargeMeterRef;
    public GameObject m_JoustingChargeOriginal;

    public JoustingTimeAdjust m_JoustingCharge;
    public Animation m_JoustingTrail;

    [Header("MOVING")]
    //Velocities in m/seg
    public float m_FreeroamWanted = 6.0f;
    public float m_AttackWanted = 12.0f;
    public float m_ChargeWanted = 40.0f;
    /// <summary>
    /// With the defaults the knight detects at 15, charges within 10 and gives up beyond 25 units;
    /// all three are compared as squared XZ distances.
    /// </summary>
    public float m_DetectRange = 15;
    public float m_AttackRange = 10;
    public float m_StartFreeroamRange = 25;
    public float m_AttackTimeToDo = 3.0f;
    public float mStunToDo = 2.0f;
    /// <summary>
    /// Bash lasts mChargeLenght seconds; mCharge_DeadTimeZone is the final part of the wind-up,
    /// when aim stops following the player.
    /// </summary>
    public float mChargeLenght = 1.0f;
    public float mCharge_DeadTimeZone = 0.2f;

    public MecanimControl oHorseAnim;
    public MecanimControl oRiderAnim;
    
    //PRIVATE STUF
    StateMachine m_SM;
    float mTimeWait = 0.0f;
    float mTimeWaitToDo = 1.0f;
    float mTargetX;
    float mTargetY;
    Vector3 mTargetPosition = Vector3.zero;
    bool bIsMoving = false;
    float mRangeCheck = 0.0f;
    float mRangeCheckTODO = 10.0f;
    float mRangeDistanceX;
    float mRangeDistanceZ;

    float mStun = 0;
    /// <summary>
    /// Seconds of hurt time counted down in Update; while it is positive, StateAttack_Enter leaves
    /// the rider's animation alone.
    /// </summary>
    float mHurt = 0;
    float mAttackTime = 0;
    Transform mAttackTarget;
    float mChargeDone = 0;
    /// <summary>
    /// Limits each Bash to hurting the player once; reset on every Bash entry.
    /// </summary>
    bool mHurtPlayer = false;
    GameObject mChargeMeterObj;
    ChargeMeter mChargeMeter;
    #endregion

    #region Parameters
    /// <summary>
    /// Smoothed value fed to the horse and rider move-direction parameters.
    /// </summary>
    float m_CurMovingAnimParam = 0;
    #endregion

    /** PUBLIC FUNCTIONS **/
    #region 	FUNCTIONS – INIT
    //ENABLE IA
    public override void ActivateNear(int _TileX, int _TileY, float _TileIndex) {
        // Only a caller whose tile index differs by less than 2 affects activation. Within one
        // tile on both axes it starts Freeroam if inactive, any farther tile deactivates, and a
        // gap of 2 or more leaves it unchanged.
        float l_TempDif = Mathf.Abs(mTileIndex - _TileIndex);
        if (l_TempDif < 2) {
            float l_XDis = Mathf.Abs(_TileX - mTileX);
            float l_YDis = Mathf.Abs(_TileY - mTileY);
            if(l_XDis <= 1 && l_YDis <= 1)
            {
                if ( bIsActive == false )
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
        _rigidbody = rigidbody;
        oEmiter.enableEmission = false;
        InitStateMachine();
        // The jousting charge effect is instantiated as a child at zero local offset and rotation
        // so it follows this knight, and all of its wave objects are switched on.
        GameObject l_JoustingCharge = Instantiate(m_JoustingChargeOriginal) as GameObject;
        l_JoustingCharge.transform.parent = transform;
        l_JoustingCharge.transform.localPosition = Vector3.zero;
        l_JoustingCharge.transform.localEulerAngles = Vector3.zero;

        m_JoustingCharge = l_JoustingCharge.GetComponent<JoustingTimeAdjust>();
        foreach(GameObject chargeObj in m_JoustingCharge.m_Waves)
        {
            chargeObj.SetActive(true);
        }
    }

    void Start()
    {
        
    }

    void InitChargeMeter() {
        mChargeMeterObj = Instantiate(m_ChargeMeterRef) as GameObject;
        mChargeMeterObj.transform.parent = transform.parent;
        mChargeMeter = mChargeMeterObj.GetComponent< ChargeMeter >();
        mChargeMeter.init( transform );
    }

    void InitStateMachine() {
        m_SM = new StateMachine();

        m_SM.AddState((int)States.Freeroam);
        m_SM.AddState((int)States.ChargeSword);
        m_SM.AddState((int)States.Attack);
        m_SM.AddState((int)States.Bash);
        m_SM.AddState((int)States.Death);

        m_SM.AddCallback((int)States.Freeroam, StateMachine.CallbackType.LOAD, StateFreeroam_Enter);
        m_SM.AddCallback((int)States.Attack, StateMachine.CallbackType.LOAD, StateAttack_Enter);
        m_SM.AddCallback((int)States.ChargeSword, StateMachine.CallbackType.LOAD, StateChargeSword_Enter);
        m_SM.AddCallback((int)States.Bash, StateMachine.CallbackType.LOAD, StateBash_Enter);

        m_SM.AddCallback((int)States.Freeroam, StateMachine.CallbackType.UPDATE, StateFreeroam_Update);
        m_SM.AddCallback((int)States.Attack, StateMachine.CallbackType.UPDATE, StateAttack_Update);
        m_SM.AddCallback((int)States.ChargeSword, StateMachine.CallbackType.UPDATE, StateChargeSword_Update);
        m_SM.AddCallback((int)States.Bash, StateMachine.CallbackType.UPDATE, StateBash_Update);

        m_SM.AddCallback((int)States.Freeroam, StateMachine.CallbackType.UNLOAD, StateFreeroam_Exit);
        m_SM.AddCallback((int)States.ChargeSword, StateMachine.CallbackType.UNLOAD, StateChargeSword_Exit);
        m_SM.AddCallback((int)States.Bash, StateMachine.CallbackType.UNLOAD, StateBash_Exit);
    }
    #endregion

    #region "FUNCTIONS – UPDATE"
    void Update() {

        // Counts down even while inactive or paused.
        if (mHurt > 0) {
            mHurt -= Time.deltaTime;
        }

        if (bIsActive) {
            if (!GameplayManager.Instance.IsGamePaused) {
                // Speed is not updated while stunned, so the speed zeroed on the stunning
                // collision stays at zero; the state update still runs to count the stun down.
                if( mStun <= 0 ) {
                    UpdateMovingSpeed();
                }
                m_SM.OnUpdate();
            }
        }
        // Runs every frame regardless of activity or pause, so animation parameters keep blending
        // toward their targets.
        UpdateAnimationValues();
    }

    void UpdateAnimationValues()
    {
        float fwdDot = Vector3.Dot(_transform.forward, MovementData.m_Dir);
        float rightDot = Vector3.Dot(_transform.right, MovementData.m_Dir);

        float animMovDir = 0;
        // When the move direction is more than about 25 degrees off forward (dot 0.9), the
        // parameter is a full side value of ±1. Closer to forward it shrinks toward 0: fwdDot 0.95
        // with a positive rightDot gives 0.05.
        if (fwdDot <= 0.9f)
        {
            animMovDir = rightDot >= 0 ? 1 : -1;
        }
        else
        {
            animMovDir = 1 - Mathf.Abs(fwdDot);
            animMovDir *= rightDot >= 0 ? 1 : -1; 
        }
        // Lerping by RotateSpeed * deltaTime eases the value toward its target instead of
        // snapping.
        m_CurMovingAnimParam = Mathf.Lerp(m_CurMovingAnimParam, animMovDir, RotateSpeed * Time.deltaTime);
        oHorseAnim.m_Anim.SetFloat("horseMoveDir", m_CurMovingAnimParam);
        oRiderAnim.m_Anim.SetFloat("knightMoveDir", m_CurMovingAnimParam);

        // This is speed above MinSpeed as a fraction of MaxSpeed: CurrentSpeed 9, MinSpeed 3 and
        // MaxSpeed 12 give 0.5. A knight not moving reports 0, and the result is clamped to 0..1.
        float mMoveRatio = Mathf.Clamp(CurrentSpeed - MinSpeed, 0, CurrentSpeed) / MaxSpeed;
        if (bIsMoving == false)
        {
            mMoveRatio = 0;
        }
        mMoveRatio = Mathf.Clamp(mMoveRatio, 0, 1);
        oHorseAnim.m_Anim.SetFloat("horseMoveSpeed", mMoveRatio);
        oRiderAnim.m_Anim.SetFloat("knightMoveSpeed", mMoveRatio);
            
    }
    #endregion

    #region "FUNCTIONS – STATES"
    //FreeRoam
    void StateFreeroam_Enter() {
        LoosePlayer();
        mTimeWait = 0;
        // Integer division gives an initial wait of 3, 4 or 5 seconds.
        mTimeWaitToDo = Random.Range(30, 60)/10;

        MaxSpeed = m_FreeroamWanted;
        // A random start staggers distance polling across knights.
        mRangeCheck = Random.Range(0, mRangeCheckTODO);

        oRiderAnim.SetTarget((int)chaKnight_Controller.Base_Layer.movement);
        oHorseAnim.SetTarget((int)chaHorse_Controller.Base_Layer.Movement);

        FreeroamRandomSound();
    }

    void FreeroamRandomSound()
    {
        // Re-arms every 5 to 15 seconds while alive; StateFreeroam_Exit cancels it.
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

        oHorseAnim.SetTarget((int)chaHorse_Controller.Base_Layer.Movement);
        // The rider keeps any hurt or stun animation still running, while the horse always returns
        // to Movement.
        if (mHurt <= 0 && mStun <= 0) {
            oRiderAnim.SetTarget((int)chaKnight_Controller.Base_Layer.movement);
        }
        // Restores normal rider playback after ChargeSword changed it.
        oRiderAnim.m_Anim.speed = 1;
    }
    //ChargeSword
    void StateChargeSword_Enter() {
        mAttackTime = 0;

        oHorseAnim.SetTarget((int)chaHorse_Controller.Base_Layer.Idle);
        oRiderAnim.SetTarget((int)chaKnight_Controller.Base_Layer.Joust_IN01);
        // Playback speed is 2 divided by the tracking time: the defaults 3.0 and 0.2 give 2 / 2.8
        // ≈ 0.71. m_AttackTimeToDo must exceed mCharge_DeadTimeZone for a positive speed.
        float l_AnimSpeed = 2 / (m_AttackTimeToDo - mCharge_DeadTimeZone);
        oRiderAnim.m_Anim.speed = l_AnimSpeed;

        m_JoustingCharge.StartCharge(m_AttackTimeToDo);
    }
    //ChargeSword
    void StateChargeSword_Exit()
    {
        // Stopping the charge effect on exit covers every way out of ChargeSword, including Death,
        // not only the move to Bash.
        m_JoustingCharge.CancelCharge();
    }
    //Bash
    void StateBash_Enter() {
        mHurtPlayer = false;
        MaxSpeed = m_ChargeWanted;
        // Bash drives toward the last target StartMoveTo received during ChargeSword, since the
        // Bash update sets no new one.
        mChargeDone = 0;

        oRiderAnim.m_Anim.speed = 1;
        oHorseAnim.SetTarget((int)chaHorse_Controller.Base_Layer.Movement);
        oRiderAnim.SetTarget((int)chaKnight_Controller.Base_Layer.Joust_Loop);
        m_JoustingTrail.Play("fxJoustingTrailIN");
    }
    //Bash
    void StateBash_Exit() {
        m_JoustingTrail.Play("fxJoustingTrailOUT");
    }

    void ChangeDirection() {
        mTargetPosition = _transform.position;
        mTargetX = Random.Range(-15f, 15f);
        mTargetY = Random.Range(-15f, 15f);
        mTargetPosition.x += mTargetX;
        mTargetPosition.z += mTargetY;

        // Retries random offsets of up to 15 units per axis until StartMoveTo accepts one, then
        // puts the horse back in Movement.
        if (!StartMoveTo(mTargetPosition)) {
            ChangeDirection();
        } else {
            oHorseAnim.SetTarget((int)chaHorse_Controller.Base_Layer.Movement);
        }
    }

    bool WayToPlayerClear() {
        bool l_WayClear = true;
        Vector3 l_OriginPointRay = _transform.position;
        Vector3 l_DirectionRay = LevelBuilder.Instance.oPlayer._transform.position - _transform.position;
        // The cast stops 0.5 units short of the player's position and sweeps a sphere of radius
        // 1.2, so the lane must be free across that width, not just along a thin line.
        float l_Distance = Vector3.Distance(l_OriginPointRay, LevelBuilder.Instance.oPlayer._transform.position) - 0.5f;
        RaycastHit l_Hit;

        if (Physics.SphereCast(l_OriginPointRay, 1.2f, l_DirectionRay, out l_Hit, l_Distance, InputManager.s_ChargingMask)) {
            l_WayClear = false;
        }
        return l_WayClear;
    }

    void StateFreeroam_Update() {
        mTimeWait += Time.deltaTime;
        if (mTimeWait > mTimeWaitToDo) {
            ChangeDirection();
            mTimeWait = 0;
            bIsMoving = true;
            // Later waits are 2, 3 or 4 seconds.
            mTimeWaitToDo = Random.Range(20, 50)/10;
        }
        if (bIsMoving && !UpdateMovement(true)) {
            bIsMoving = false;
        }
        if (mRangeCheck++ >= mRangeCheckTODO) {
            mRangeCheck = 0;
            mRangeDistanceX = Mathf.Abs(_transform.position.x - LevelBuilder.Instance.oPlayer._transform.position.x);
            mRangeDistanceZ = Mathf.Abs(_transform.position.z - LevelBuilder.Instance.oPlayer._transform.position.z);
            // Spotting here needs only distance within m_DetectRange; no lane check is made.
            if( mRangeDistanceX*mRangeDistanceX + mRangeDistanceZ*mRangeDistanceZ <= m_DetectRange*m_DetectRange ) {
                m_SM.SetState( ( int )States.Attack );
            }
        }
    }

    void StateAttack_Update() {
	    if (mStun <= 0) {
		    if( bIsMoving ) {
			    UpdateMovement( true );
            }
            if( mRangeCheck++ >= mRangeCheckTODO ) {
                mRangeCheck = 0;
                mRangeDistanceX = Mathf.Abs(_transform.position.x - LevelBuilder.Instance.oPlayer._transform.position.x);
                mRangeDistanceZ = Mathf.Abs(_transform.position.z - LevelBuilder.Instance.oPlayer._transform.position.z);
                // The branches are checked in order. In range with a clear lane starts
                // ChargeSword, and in range but blocked heads for the room's center tile. At or
                // beyond m_StartFreeroamRange returns to Freeroam. Between the ranges the knight
                // chases the player if the lane is clear, otherwise it also heads for the center
                // tile.
                if( mRangeDistanceX*mRangeDistanceX + mRangeDistanceZ*mRangeDistanceZ <= m_AttackRange*m_AttackRange && WayToPlayerClear() ) {
                    bIsMoving = false;
                    mAttackTarget = LevelBuilder.Instance.oPlayer._transform;
                    m_SM.SetState( ( int )States.ChargeSword );
                }else if(  mRangeDistanceX*mRangeDistanceX + mRangeDistanceZ*mRangeDistanceZ <= m_AttackRange*m_AttackRange ) {
                    Debug.Log( "MOVE ASSIDE" );
                    StartMoveTo( mRoomRef._roomInfo.oCenterTile.position );
                    bIsMoving = true;
                }else if(  mRangeDistanceX*mRangeDistanceX + mRangeDistanceZ*mRangeDistanceZ >= m_StartFreeroamRange*m_StartFreeroamRange ) {
                    m_SM.SetState( ( int )States.Freeroam );
                }else if (WayToPlayerClear()){
                    StartMoveTo(LevelBuilder.Instance.oPlayer._transform.position);
                    bIsMoving = true;
                } else {
                    //ALREADY IN THE ROOM WOULD BE CLEVER MOVE TO THE CENTER OF THE ROOM ( Since the Player must be entering to the room )
                    Debug.Log("MOVE ASSIDE");
                    StartMoveTo(mRoomRef._roomInfo.oCenterTile.position);
                    bIsMoving = true;
                }
            }
	    }else
	    {
		    // While stunned, nothing moves and no polling happens; at zero the rider goes Idle and
		    // the stun particles stop.
		    mStun -= Time.deltaTime;
		    if( mStun <= 0)
		    {
			    oRiderAnim.SetTarget((int)chaKnight_Controller.Base_Layer.Idle);
			    oEmiter.enableEmission = false;
		    }
	    }
    }
    //ChargeSword
    void StateChargeSword_Update() {

       mAttackTime += Time.deltaTime;
	   // With the defaults, the knight retargets and faces the player every frame until 2.8
	   // seconds. It holds its last aim from 2.8 to 3.0, and Bash begins at 3.0.
	   if( mAttackTime >= m_AttackTimeToDo ) {
            m_SM.SetState( ( int )States.Bash );
       } else if(mAttackTime <= (m_AttackTimeToDo - mCharge_DeadTimeZone) ) {
            StartMoveTo(LevelBuilder.Instance.oPlayer._transform.position);
		    _transform.LookAt( mAttackTarget.transform );
       }
    }
    //Bash
    void StateBash_Update() {

        // Keeps charging for mChargeLenght seconds, 1.0 by default at the default m_ChargeWanted
        // of 40, then zeroes speed and returns to Attack.
        if( mChargeDone < mChargeLenght ) {
            mChargeDone += Time.deltaTime;
            bIsMoving = true;
            UpdateMovement( false );
        }else {
            bIsMoving = false;
            CurrentSpeed = 0;
            m_SM.SetState( ( int )States.Attack );
        }
    }
    //States Collisions
    void OnCollisionEnter(Collision collision) {
		// During Bash, walls and solid interactive objects end the charge with a stun of mStunToDo
		// seconds. Breakable objects are smashed without stopping, and the player takes
		// m_AttackPower once.
		if( m_SM.CurrentState == ( int )States.Bash ) {
			if (collision.gameObject.layer == LayerMask.NameToLayer("Wall")) {
				KnockBack(_transform.position, _rigidbody, collision.contacts[0].point, 0.25f);
				mTimeWaitToDo = Random.Range(10, 30)/10;
				mTimeWait = 0;
				bIsMoving = false;
                CurrentSpeed = 0;
                mStun = mStunToDo;
                m_SM.SetState( ( int )States.Attack );
                oEmiter.enableEmission = true;
                oRiderAnim.SetTarget((int)chaKnight_Controller.Base_Layer.Hurt);
			}else if (collision.gameObject.layer == LayerMask.NameToLayer("Interactive")) {
                // A breakable object is broken and the charge continues; anything else on this
                // layer, including objects without an InteractiveObject, stops and stuns like a
                // wall.
                InteractiveObject l_InteractiveObj = collision.gameObject.GetComponent<InteractiveObject>();
                if (l_InteractiveObj != null && l_InteractiveObj.m_Type == InteractiveObject.Type.breakable)
                {
                    l_InteractiveObj.DoInteraction();
                }else
                {
                    KnockBack(_transform.position, _rigidbody, collision.contacts[0].point, 0.25f);
                    mTimeWaitToDo = Random.Range(10, 30) / 10;
                    mTimeWait = 0;
                    bIsMoving = false;
                    CurrentSpeed = 0;
                    mStun = mStunToDo;
                    m_SM.SetState((int)States.Attack);
                    oEmiter.enableEmission = true;
                    oRiderAnim.SetTarget((int)chaKnight_Controller.Base_Layer.Hurt);
                }
			}else if( collision.gameObject.layer == LayerMask.NameToLayer("Player") ) {
				PlayerController l_PlayerController = collision.gameObject.GetComponent< PlayerController >();
				if( !mHurtPlayer ) {
					mHurtPlayer = true;
					l_PlayerController.Hurt( m_AttackPower, _transform.position );
				}
                
			}
		}else
		{
			// Outside Bash, collisions only knock back and pause wandering for 1 or 2 seconds,
			// with no stun or state change.
			if (collision.gameObject.layer == LayerMask.NameToLayer("Wall") || collision.gameObject.layer == LayerMask.NameToLayer("Interactive") || collision.gameObject.layer == LayerMask.NameToLayer("Enemy")) {
				KnockBack(_transform.position, _rigidbody, collision.contacts[0].point, 0.25f);
				mTimeWaitToDo = Random.Range(10, 30)/10;
				mTimeWait = 0;
				bIsMoving = false;
                CurrentSpeed = 0;
            }
		}
    }
    //Hurt
    public override void Hurt( int i_Damage, Vector3 i_Origin ) {
    }
    //Dead
    public override void Dead() {
        // The knight is removed from LevelBuilder first, then the rider plays its death animation
        // and the state machine settles in Death.
        LevelBuilder.Instance.KillEnemy( this );
        oRiderAnim.m_Anim.SetFloat("knightHurtDir",0);
        oRiderAnim.m_Anim.SetBool( "isDead", true);
		oRiderAnim.SetTarget((int)chaKnight_Controller.Base_Layer.Death);
        m_SM.SetState( ( int )States.Death );
    }
    #endregion
}
