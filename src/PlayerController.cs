/*
 * Drives the player character as a Unity component. A small state machine with idle, moving,
 * holding, charge, success and fail states is ticked from Update, LateUpdate and FixedUpdate.
 * Tap-to-move and object interaction pass through MoveTo and Interact, then AttackStart, then an
 * animation event that calls Attack, and finally AttackEnd or SetControllable. While charging,
 * collisions break objects and hurt enemies. The flags m_IsAttacking and bIsEnchanting, together
 * with the two interaction targets, decide whether movement and new interactions are accepted.
 * Awake must build the state machine before Start enters idle, and Start must fetch the HUD before
 * any key setter runs.
 */
using UnityEngine;
using Fabric;

public class PlayerController : MovingObject
{
    /// <summary>
    /// Distance ahead of the player, along the drag direction, at which the floor marker is placed
    /// once a charge is armed in StateHolding_Update.
    /// </summary>
    private const float m_ChargeDistance = 15.0f;
    private const float m_MinSqrDistToCharge = 2.5f;
    /// <summary>
    /// Seconds a drag of at least 2 units must be held before the charge is armed; m_Timer is reset
    /// to this value on entering holding and each time the drag first reaches 2 units.
    /// </summary>
    private const float m_MinTimeToCharge = 1.25f;

	public GameObject m_EndCamSequence;
	public GameObject m_EndCamSequenceTarget;

    public GameObject m_ButterflyTarget;
    public GameObject m_FloorMarker;
    public GameObject m_FloorInteract;
    public Animation m_SlashFx;
    [HideInInspector]
    public FaceCamera m_SlashScript;

    /// <summary>
    /// Edge detector for the drag crossing 2 units in holding; its rising edge restarts the charge
    /// timer, and StateHolding_Exit clears it.
    /// </summary>
    private bool bChargeAnimPlaying;

	public GameObject[] m_WandGameObj;	
	public GameObject[] m_PrincessGameObj;

    private HudWindow oHudWindow;

    private int mKeyBlue;
    private int mKeyRed;
    private int mKeyYellow;
    private int mKeyGreen;
    private int mKeyPurple;

    private MecanimControl m_Mecanim;
    private float m_CurrentDirAnimSpeed;
    private float m_CurrentMoveAnimSpeed;
    private float m_Timer;

    private Vector3 m_HoldingStartPos;
    private Vector3 m_HoldingCurrentPos;
    private bool bActiveTexture;

    /// <summary>
    /// Last tile index handled by UpdateTileData. While paused it is reset to 0, so the next call
    /// treats any nonzero tile index as a change.
    /// </summary>
    private float mOldTileIndex;

    public GameObject mDamageBarRef;
    private GameObject mDamageBarObj;
    private DamageMeter mDamageMeter;

    [HideInInspector]
    public bool m_IsDead;

    /// <summary>
    /// m_IsBrakingCharge is set once charge movement stops. m_IsBrakingMove stays true until the
    /// 0.5 StopCharge event, while the player slides at the decaying m_CurrentBrakeSpeed.
    /// </summary>
    private bool m_IsBrakingCharge;
    private bool m_IsBrakingMove;
    private float m_CurrentBrakeSpeed;

    /// <summary>
    /// True only while holding with the timer expired and the drag at least 2 units; Released reads
    /// it.
    /// </summary>
    private bool m_ChargeEnabled;

    /// <summary>
    /// Object the player is walking toward. Update calls Interact as soon as it is in range, then
    /// clears it.
    /// </summary>
    public InteractiveObject m_AutoInteractWith;
	/// <summary>
	/// Target of the interaction in progress. The idle and moving states turn to face it, and
	/// Attack consumes and clears it.
	/// </summary>
	public InteractiveObject m_CurrentInteractWith;

    /// <summary>
    /// Set by AttackStart. It blocks CanAttack and pauses movement in the moving state until
    /// SetControllable or the 2 s jam timer clears it.
    /// </summary>
    private bool m_IsAttacking;

    public bool bIsEnchanting;
    /// <summary>
    /// Seconds since AttackStart, counted in Update only while not enchanting.
    /// </summary>
    private float mAttackJamSafetyTimer;

    public HudWindow Hud
    {
        get { return oHudWindow; }        
    }
    /// <summary>
    /// Each key setter stores the count and pushes it to the HUD. oHudWindow is only assigned in
    /// Start, so assigning a key earlier dereferences null.
    /// </summary>
    public int KeyBlue
    {
        get { return mKeyBlue; }
        set
        {
            mKeyBlue = value;
            oHudWindow.SetKeyBlue(mKeyBlue);
        }
    }
    public int KeyRed
    {
        get { return mKeyRed; }
        set
        {
            mKeyRed = value;
            oHudWindow.SetKeyRed(mKeyRed);
        }
    }
    public int KeyYellow
    {
        get { return mKeyYellow; }
        set
        {
            mKeyYellow = value;
            oHudWindow.SetKeyYellow(mKeyYellow);
        }
    }
    public int KeyGreen
    {
        get { return mKeyGreen; }
        set
        {
            mKeyGreen = value;
            oHudWindow.SetKeyGreen(mKeyGreen);
        }
    }
    public int KeyPurple
    {
        get { return mKeyPurple; }
        set
        {
            mKeyPurple = value;
            oHudWindow.SetKeyPurple(mKeyPurple);
        }
    }

    public float CurrentDirAnimSpeed
    {
        get { return m_CurrentDirAnimSpeed; }
    }

    public float CurrentMoveAnimSpeed
    {
        get { return m_CurrentMoveAnimSpeed; }
    }

	/// <summary>
	/// Each value is cast to int to serve as a state id in m_SM; CurrentState casts the id back.
	/// </summary>
	public enum States
	{
		idle,
		moving,
		charge,
		holding,
		fail,
		success
	}

	public States CurrentState
	{
		get	{ return (States) m_SM.CurrentState; }
	}

	// --- State Machine --- //

	private StateMachine m_SM;

	///////////////////////////////////
    // Animation Weapon

    private string m_WandAnimation_On = "fxPrincessMagicIN";
    /// <summary>
    /// Clip played on the wand effect when hurt and when an attack ends.
    /// </summary>
    private string m_WandAnimation_Off = "fxPrincessMagicOUT";

    /// <summary>
    /// Wand effect for the equipped princess. It is assigned only outside low shader mode, and
    /// every use checks the same flag.
    /// </summary>
    private Animation m_CurrentWandAnimType;
	public Animation[] m_WandAnimationObj;
	
	///////////////////////////////////

	void OnDestroy()
	{
		m_SM = null;
	}

	/// <summary>
	/// Detaches both floor markers from the player so they keep world positions instead of
	/// following the character.
	/// </summary>
	protected override void Awake()
	{
        base.Awake();

        _rigidbody = rigidbody;
        bIsPlayer = true;

        m_SlashScript = m_SlashFx.GetComponentInChildren<FaceCamera>();
        m_Mecanim = this.gameObject.GetComponentInChildren<MecanimControl>();

		InitStateMachine();

        // Initial speed cap, the same value StateMoving_Enter sets.
        MaxSpeed = 10.0f;

        m_FloorMarker.transform.parent = null;
        m_FloorMarker.SetActive(false);
        m_FloorInteract.transform.parent = null;
        m_FloorInteract.SetActive(false);
	}
	
    void Start()
    {
        UpdateVisual();

		m_SM.SetState( (int)States.idle );
        // Must come before anything that uses Hud or the key setters.
        oHudWindow = Singleton<WindowsManager>.Instance.GetWindow(WindowID.ID.Hud) as HudWindow;

        // Outside test mode, max HP and attack power come from equipment tables indexed by the
        // equipped wand and accessory; in test mode the existing values are kept.
        if (!Singleton<ProgressionManager>.Instance.m_TestMode)
        {
            m_MaxHP = Singleton<EquipmentManager>.Instance.mValueWand[Singleton<EquipmentManager>.Instance.m_Equip_Wand];
            m_AttackPower = Singleton<EquipmentManager>.Instance.mValueAccessory[Singleton<EquipmentManager>.Instance.m_Equip_Accessory];
            m_HP = m_MaxHP;
        }
        InitDamageMeter();
        m_Mecanim.SetTarget("Idle");

		// Spawns one butterfly at m_ButterflyTarget's position, unparented.
		GameObject g = Instantiate(Resources.Load("Character/Butterfly")) as GameObject;
        g.transform.position = m_ButterflyTarget.transform.position;

        // Footstep callbacks at 0.1 and 0.6 of "RunRight" and at 0.2 and 0.7 of "Run".
        m_Mecanim.AddEvent("RunRight", 0.1f, 0, footstep);
        m_Mecanim.AddEvent("RunRight", 0.6f, 0, footstep);
        m_Mecanim.AddEvent("Run", 0.2f, 0, footstep);
        m_Mecanim.AddEvent("Run", 0.7f, 0, footstep);
    }

    /// <summary>
    /// Grants one key each to the first N colours in the fixed order blue, red, yellow, green,
    /// purple; for example, 3 sets blue, red and yellow to 1. Zero or less grants none, and
    /// anything above 5 acts as 5. It writes the fields directly, so the HUD is not refreshed.
    /// </summary>
    public void KeyAtStart(int _NumOfKey)
    {
        if (_NumOfKey >= 1)
        {
            mKeyBlue = 1;
        }
        if (_NumOfKey >= 2)
        {
            mKeyRed = 1;
        }
        if (_NumOfKey >= 3)
        {
            mKeyYellow = 1;
        }
        if (_NumOfKey >= 4)
        {
            mKeyGreen = 1;
        }
        if (_NumOfKey >= 5)
        {
            mKeyPurple = 1;
        }
    }

    void footstep(int i_Type)
    {
        // Footsteps stay silent until the game has started.
        if (Singleton<GameplayManager>.Instance.IsGameStarted)
		{
            Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pr_pmp_steps, this.gameObject);
        }
    }

	/// <summary>
	/// An argument of -1 means use the equipped index. All wand and princess objects are disabled,
	/// then only the indexed ones are enabled, so the indexes must lie inside the arrays. The wand
	/// effect is chosen by princess index, not wand index.
	/// </summary>
	void UpdateVisual(int i_Accessory = -1, int i_Princess = -1, int i_Wand = -1)
	{
		if (i_Accessory == -1)
			i_Accessory = Singleton<EquipmentManager>.Instance.m_Equip_Accessory;
			
		if (i_Princess == -1)
			i_Princess = Singleton<EquipmentManager>.Instance.m_Equip_Princess;
			
		if (i_Wand == -1)
			i_Wand = Singleton<EquipmentManager>.Instance.m_Equip_Wand;


		foreach( GameObject g in m_WandGameObj )
		{
			g.SetActive( false );
		}
		m_WandGameObj[ i_Wand ].SetActive(true);

		foreach( GameObject g in m_PrincessGameObj )
		{
			g.SetActive( false );
		}
		m_PrincessGameObj[ i_Princess ].SetActive(true);
        if (!ShaderManager.Instance.bLowMode)
        {
            m_CurrentWandAnimType = m_WandAnimationObj[i_Princess];
            m_CurrentWandAnimType.gameObject.SetActive(true);
        }
	}
	
    /// <summary>
    /// Speed and animation parameters are refreshed before the state tick, and the auto-interact
    /// check runs after it. While paused, the player is forced to idle every frame with zero speed
    /// and no pending path.
    /// </summary>
    protected void Update()
    {
        if (!Singleton<GameplayManager>.Instance.IsGamePaused)
        {
            UpdateMovingSpeed();
            UpdateAnimationValues();

            m_SM.OnUpdate();

            if (m_AutoInteractWith != null)
            {
                if (m_AutoInteractWith.IsInRange(_transform.position))
                {
                    Interact(m_AutoInteractWith);
					CancelAutoInteract();
                }
            }

            // Safety net that releases control if an attack stays unresolved for 2 s. It is
            // suspended while enchanting, because that state is meant to persist.
            if (m_IsAttacking && !bIsEnchanting)
            {
                mAttackJamSafetyTimer += Time.deltaTime;
                if (mAttackJamSafetyTimer > 2f)
                {
                    m_IsAttacking = false;
                }
            }
        }
        else
        {
            m_SM.SetState((int)States.idle);
            //Mecanim		
            m_Mecanim.m_Anim.SetFloat("MoveSpeed", 0);
    		
            CancelAutoInteract();
            mOldTileIndex = 0;
            CurrentSpeed = 0;
            // Setting start and end to the current position leaves no path to follow.
            m_MoveData.Setup(_transform.position, _transform.position);
        }
    }

	void LateUpdate()
	{
		m_SM.OnLateUpdate();
	}

	void FixedUpdate()
	{
		m_SM.OnFixedUpdate();
	}

	/// <summary>
	/// Only interrupts a normal move; charge and holding are left alone.
	/// </summary>
	public void CancelMoveTo()
	{
        if (CurrentState == States.moving)
        {
            m_SM.SetState((int)States.idle);
        }
	}
	
	/// <summary>
	/// Ignored unless the state is idle or moving and no enchant is active. The auto target is
	/// cleared here, so Interact must call this before StartAutoInteract.
	/// </summary>
	public void MoveTo(Vector3 i_MoveTo, bool i_OnInteractObj)
	{
	    if ( CanMove() && !bIsEnchanting )
		{
            m_FloorInteract.SetActive(false);
			CancelAutoInteract();
            if (!m_IsAttacking)
            {
                m_CurrentInteractWith = null;
            }
			
			// Retargeting while already moving does not call SetState, so the marker is shown here
			// rather than by StateMoving_Enter.
			if ( CurrentState == States.moving )
			{
                if (m_AutoInteractWith == null)
                {
                    m_FloorMarker.SetActive(true);
                    m_FloorMarker.animation.Play();
                }
				ChangeMoveTo( i_MoveTo );				
			}
			else
			{								
				// The state only switches to moving when StartMoveTo succeeds, which also sets
				// MovementData.m_To before StateMoving_Enter reads it.
				if ( StartMoveTo( i_MoveTo ) )
				{
					m_SM.SetState( (int)States.moving );
				}				
			}
		}
	}

	/// <summary>
	/// Records the drag point with y flattened to the player's height, so the holding distance is
	/// horizontal. It also drops any auto-interaction.
	/// </summary>
	public void Holding( Vector3 i_HoldPos, bool i_UpdatePos = true )
	{
        m_AutoInteractWith = null;

		if ( i_UpdatePos )
		{
			m_HoldingCurrentPos = i_HoldPos;
			m_HoldingCurrentPos.y = _transform.position.y;
		}
	}

	/// <summary>
	/// Both branches return to idle; when a charge was armed, the floor marker is also hidden.
	/// </summary>
	public void Released()
	{
		if ( CurrentState == States.holding )
		{
			if ( m_Timer <= 0 && m_ChargeEnabled )
			{
                m_FloorMarker.SetActive(false);
                m_SM.SetState( (int)States.idle );
			}
			else
			{
				m_SM.SetState( (int)States.idle );
			}
		}
	}

	/// <summary>
	/// Holding does not count as moving; only charge and moving do.
	/// </summary>
	public bool IsMoving()
	{
		return ( CurrentState == States.charge || CurrentState == States.moving );
	}
	
	/// <summary>
	/// Enters success, disables input, stops the player and turns them 180 degrees about y.
	/// </summary>
	public void SuccessCelebration()
	{
		//Mecanim
        m_SM.SetState((int)States.success);
        m_Mecanim.SetTarget("Victory");
        Singleton<InputManager>.Instance.DetectionEnable = false;

		m_Mecanim.m_Anim.SetFloat("MoveSpeed", 0);
		CurrentSpeed = 0;	

		Vector3 eulerRotation = _transform.localEulerAngles;
		eulerRotation.y += 180;
		_transform.localEulerAngles = eulerRotation;

        Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmp_final_sequence);

	}

	/// <summary>
	/// Only idle and moving accept new move orders.
	/// </summary>
	private bool CanMove ()
	{
		States state = CurrentState;
		return ( state == States.idle || state == States.moving );
	}

	void InitDamageMeter()
	{
		// The damage meter is parented to the player's parent, not to the player.
		mDamageBarObj = Instantiate( mDamageBarRef ) as GameObject ;
        mDamageBarObj.transform.parent = transform.parent;
        mDamageMeter = mDamageBarObj.GetComponent<DamageMeter>();
        Debug.Log("InitDamageMeter");
	}
	
	
	/////////////////////////////

	private void InitStateMachine()
	{
		// Registers all six states, but only idle, moving, holding and charge get LOAD, UPDATE and
		// UNLOAD callbacks.
		m_SM = new StateMachine();

		m_SM.AddState( (int)States.idle );
        m_SM.AddState((int)States.charge);
		m_SM.AddState( (int)States.holding );
		m_SM.AddState( (int)States.moving );
        m_SM.AddState((int)States.fail);
        m_SM.AddState((int)States.success);

		m_SM.AddCallback( (int)States.idle		, StateMachine.CallbackType.LOAD, StateIdle_Enter );
		m_SM.AddCallback( (int)States.idle		, StateMachine.CallbackType.UPDATE, StateIdle_Update );
		m_SM.AddCallback( (int)States.idle		, StateMachine.CallbackType.UNLOAD, StateIdle_Exit );

		m_SM.AddCallback( (int)States.moving	, StateMachine.CallbackType.LOAD, StateMoving_Enter );
		m_SM.AddCallback( (int)States.moving	, StateMachine.CallbackType.UPDATE, StateMoving_Update );
		m_SM.AddCallback( (int)States.moving	, StateMachine.CallbackType.UNLOAD, StateMoving_Exit );

		m_SM.AddCallback( (int)States.holding	, StateMachine.CallbackType.LOAD, StateHolding_Enter );
		m_SM.AddCallback( (int)States.holding	, StateMachine.CallbackType.UPDATE, StateHolding_Update );
		m_SM.AddCallback( (int)States.holding	, StateMachine.CallbackType.UNLOAD, StateHolding_Exit );

		m_SM.AddCallback( (int)States.charge	, StateMachine.CallbackType.LOAD, StateCharge_Enter );
		m_SM.AddCallback( (int)States.charge	, StateMachine.CallbackType.UPDATE, StateCharge_Update );
		m_SM.AddCallback( (int)States.charge	, StateMachine.CallbackType.UNLOAD, StateCharge_Exit );

	}

	/// <summary>
	/// Keeps the cast animation if enchanting, schedules the first idle song after 1.5 s, and drops
	/// an auto target that is out of range.
	/// </summary>
	private void StateIdle_Enter()
	{
        if (!bIsEnchanting)
        {
            m_Mecanim.SetTarget("Idle");
        }
        Invoke("IdleHorseSound", 1.5f);

		if(m_AutoInteractWith != null && m_AutoInteractWith.IsInRange(_transform.position) == false )
		{
			CancelAutoInteract();
		}
	}

    void StateIdle_Exit()
    {
        // IdleHorseSound reschedules itself on every call, so this cancel is what ends the chain
        // when leaving idle.
        CancelInvoke("IdleHorseSound");
    }

    /// <summary>
    /// Plays the song only when the game has started, the player is idle and not enchanting, and no
    /// auto target is set. In every case it schedules itself again 5 to 18 s later.
    /// </summary>
    void IdleHorseSound()
    {
        if (Singleton<GameplayManager>.Instance.IsGameStarted &&
            CurrentState == States.idle && !bIsEnchanting && m_AutoInteractWith == null)
       {
			Debug.Log("play Sing!!");
            Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pr_pmp_sing, this.gameObject);
            float time = Random.Range(5f, 18f); 
            Invoke("IdleHorseSound", time);
        }
        else
        {
            float time = Random.Range(5f, 18f);
            Invoke("IdleHorseSound", time);
        }
    }

    /// <summary>
    /// Charge tuning is much faster than moving: max speed 50 against 10, acceleration 50 against
    /// 5, rotation 20 against 7.
    /// </summary>
    private void StateCharge_Enter()
    {
		RotateSpeed = 20.0f;
		MaxSpeed = 50.0f;
		AccSpeed = 50.0f;
		MinSpeed = 0.0f;

		WantedSpeedAtDistance = 1.0f;

        m_IsBrakingCharge = false;
        m_IsBrakingMove = false;
    }

    private void StateCharge_Update()
    {
        if (!m_IsBrakingCharge)
        {
            // When UpdateMovement returns false, braking begins. StopCharge events end the slide
            // at 0.5 and return to idle at 1.0.
            if (!UpdateMovement(true) )
            {
                m_IsBrakingMove = true;
                m_IsBrakingCharge = true;
                m_CurrentBrakeSpeed = CurrentSpeed;
                m_Mecanim.AddEvent("StopCharge", 0.5f, 0, BrakeMoveEnded, true);                
                m_Mecanim.AddEvent("StopCharge", 1f, (int)States.idle, BrakeEnded, true);
                m_Mecanim.SetTarget("StopCharge");                
            }
        }
        else if ( m_IsBrakingMove )
        {
            // Exponential decay of the slide speed; at 60 fps the factor is about 0.083, so 50
            // drops to about 45.8 after one frame.
            m_CurrentBrakeSpeed = Mathf.Lerp(m_CurrentBrakeSpeed, 0.0f, Time.deltaTime * 5.0f);                        
            _transform.position += _transform.forward * Time.deltaTime * m_CurrentBrakeSpeed;
        }
    }

    private void BrakeMoveEnded(int i_Type)
    {
        m_IsBrakingMove = false;
    }

    private void BrakeEnded(int i_Type)
    {
        m_SM.SetState((int)States.idle);
    }

    private void StateCharge_Exit()
    {
        StopMoveTo();
    }

	/// <summary>
	/// Both anchor points start at the player's position, so the drag distance begins at 0, the
	/// timer is full and the charge is disabled.
	/// </summary>
	private void StateHolding_Enter()
	{
		m_HoldingCurrentPos = _transform.position;
		m_HoldingStartPos = _transform.position;
		m_Timer = m_MinTimeToCharge;

		m_Mecanim.SetTarget("Idle");

        bActiveTexture = false;
		
		m_ChargeEnabled = false;
	}

	private void StateHolding_Update()
	{
		Vector3 toSubstract = m_HoldingStartPos - m_HoldingCurrentPos;

		if ( toSubstract.sqrMagnitude > 0 )
		{
			// Faces away from the drag point: the look target is the start position plus the unit
			// vector from the drag point to the start.
			Vector3 wantedDir= m_HoldingStartPos + toSubstract.normalized;
			_transform.LookAt( wantedDir , Vector3.up );
		}

		float dragDist = Vector3.Distance( m_HoldingStartPos, m_HoldingCurrentPos );

		// The timer only runs down while the drag is at least 2 units. Its first frame over 2 also
		// resets it below, so the full 1.25 s is counted from that crossing. For example, dragging
		// to 3 units and holding for 1.25 s arms the charge.
		if ( dragDist >= 2.0f )
		{
			m_Timer -= Time.deltaTime;
		}

		if ( m_Timer <= 0 && dragDist >= 2.0f )
		{
            if (!bActiveTexture)
            {
                bActiveTexture = true;
                m_FloorMarker.SetActive(true);
                m_FloorMarker.animation.Play();
            }

			Vector3 chargeDir = m_HoldingStartPos - m_HoldingCurrentPos;
			// Places the marker 15 units from the player in the direction opposite the drag, at a
			// fixed height of 0.05.
			Vector3 markerTarget = (_transform.position + chargeDir.normalized * m_ChargeDistance);
			markerTarget.y = 0.05f;
			m_FloorMarker.transform.position = markerTarget;
			
			m_ChargeEnabled = true;
		}
		else
		{
			m_ChargeEnabled = false;
			if (bActiveTexture)
			{
				bActiveTexture = false;
				m_FloorMarker.SetActive(false);
			}
		}

		if ( dragDist >= 2.0f )
		{
            if (!bChargeAnimPlaying)
            {
                m_Timer = m_MinTimeToCharge;
                bChargeAnimPlaying = true;
            }
		}
		else
		{
            if (bChargeAnimPlaying)
            {
                bChargeAnimPlaying = false;
            }
		}		
	}

	private void StateHolding_Exit()
	{
        bChargeAnimPlaying = false;
    }

	/// <summary>
	/// Walking tuning. If the destination lies outside the auto target's interaction range, the
	/// auto-interaction is dropped and the plain floor marker is shown.
	/// </summary>
	private void StateMoving_Enter()
	{
        AccSpeed = 5.0f;
        RotateSpeed = 7.0f;
        MaxSpeed = 10.0f;
        MinSpeed = 1.0f;
        WantedSpeedAtDistance = 10.0f;

        if (m_AutoInteractWith == null)
        {
            m_FloorMarker.SetActive(true);
            m_FloorMarker.animation.Play();
        }        
        if (m_AutoInteractWith != null)
        {
            if (m_AutoInteractWith.IsInRange(MovementData.m_To) == false)
            {
                Debug.Log("Path Block!!");
                CancelAutoInteract();
                m_FloorMarker.SetActive(true);
                m_FloorMarker.animation.Play();
            }
        }
	}

    /// <summary>
    /// Keeps facing the current interaction target while idle.
    /// </summary>
    private void StateIdle_Update()
    {
        if (m_CurrentInteractWith != null)
        {
            UpdateLookAt(m_CurrentInteractWith._transform.position);
        }
    }

	private void StateMoving_Update()
	{
        // Keeps the marker 0.1 above the move destination. While attacking, movement is paused and
        // the player only turns toward the target.
        m_FloorMarker.transform.position = MovementData.m_To + Vector3.up * 0.1f;
		if ( ! m_IsAttacking )
        {
			if ( !UpdateMovement(true) )
			{
				m_SM.SetState( (int)States.idle );
			}
        }		
		else
		{
			if(m_CurrentInteractWith != null)
			{
				UpdateLookAt(m_CurrentInteractWith._transform.position);
			}
		}
	}
	
	private void StateMoving_Exit()
	{
        // Stops the movement sound, hides the marker and clears the path on every exit from
        // moving.
        Singleton<FabricManager>.Instance.StopSFX_3D(FabricManagerID.SoundEvent.pl_pmk_horse_move, this.gameObject);
        m_FloorMarker.SetActive(false);
		StopMoveTo();
	}

	private void UpdateAnimationValues()
	{
		//Movement X
		float dot = Vector3.Dot(_transform.forward, MovementData.m_Dir);
		float dotRight = Vector3.Dot(_transform.right, MovementData.m_Dir);
		float animSpeed = 0;

		// If the angle to the move direction is wide (dot 0.9 or less), MoveDir saturates to +1 on
		// the right or -1 on the left. Otherwise it is 1 - |dot| with that sign; for example, dot
		// 0.95 on the right gives 0.05. The result is smoothed by RotateSpeed times deltaTime.
		if ( dot <= 0.9f )
		{
	 		animSpeed = dotRight >= 0.0f ? 1.0f : -1.0f;
		}
        else
        {
            animSpeed = 1.0f - Mathf.Abs(dot);
            animSpeed *= (dotRight >= 0.0f ? 1.0f : -1.0f);
        }
        m_CurrentDirAnimSpeed = Mathf.Lerp(m_CurrentDirAnimSpeed, animSpeed, RotateSpeed * Time.deltaTime);
		m_Mecanim.m_Anim.SetFloat("MoveDir", m_CurrentDirAnimSpeed );



		//Movement Speed
		m_CurrentMoveAnimSpeed = Mathf.Clamp(CurrentSpeed - MinSpeed, 0.0f, CurrentSpeed);
		m_CurrentMoveAnimSpeed = (m_CurrentMoveAnimSpeed)/ MaxSpeed;
		m_CurrentMoveAnimSpeed = Mathf.Clamp(m_CurrentMoveAnimSpeed, 0.0f, 1.0f);
		m_Mecanim.m_Anim.SetFloat("MoveSpeed", m_CurrentMoveAnimSpeed);
	}


	/// <summary>
	/// Only during charge does a hit trigger breakable interactives or hurt enemies with
	/// m_AttackPower. Touching a wall returns to idle in any state.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
        if (CurrentState == States.charge)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("Interactive"))
            {
                InteractiveObject cInteractive = collision.gameObject.GetComponent<InteractiveObject>();

                if (cInteractive != null && cInteractive.m_Type == InteractiveObject.Type.breakable)
                {
                    cInteractive.DoInteraction();
                }
            }

            if (collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
            {
                MovingObject enemy = collision.gameObject.GetComponent<MovingObject>();
                SetDamageBarEnemy(enemy);
                enemy.Hurt(m_AttackPower, _transform.position);
            }
        }

		if(collision.gameObject.layer == LayerMask.NameToLayer("Wall"))
		{
			m_SM.SetState((int)States.idle );
		}
	}

	/// <summary>
	/// Repeats the charge effects on each call while contact persists, so an enemy kept in contact
	/// takes damage again each time.
	/// </summary>
	void OnCollisionStay (Collision collision)
	{
        if (CurrentState == States.charge)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("Interactive"))
            {
                InteractiveObject cInteractive = collision.gameObject.GetComponent<InteractiveObject>();

                if (cInteractive != null && cInteractive.m_Type == InteractiveObject.Type.breakable)
                {
                    cInteractive.DoInteraction();
                }
            }

            if (collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
            {
                MovingObject enemy = collision.gameObject.GetComponent<MovingObject>();
                SetDamageBarEnemy(enemy);
                enemy.Hurt(m_AttackPower, _transform.position);
            }
        }
	}

	/// <summary>
	/// Collects items with argument 0 and triggers doors on contact, whatever the current state.
	/// </summary>
	void OnTriggerEnter(Collider oCollider)
	{
        AbstractCollectable collectable = oCollider.gameObject.GetComponent<AbstractCollectable>();
		if( collectable != null )
		{
            collectable.DoCollect(0);
		}

        Door door = oCollider.gameObject.GetComponent<Door>();
        if (door != null)
        {
            door.DoInteraction();
        }
	}

	public void StopMovement()
	{
		m_SM.SetState( (int)States.idle );
	}

	public void SetDamageBarEnemy(MovingObject oEnemy)
	{
        mDamageMeter.init(oEnemy._transform, oEnemy);        		
	}

	/// <summary>
	/// The base class applies the damage, and control is restored 2 s later. If HP remains, the
	/// player is knocked back; otherwise input is disabled and the player dies.
	/// </summary>
	public override void Hurt(int i_Damage, Vector3 i_Origin)
	{
		base.Hurt( i_Damage, i_Origin );
		Vector3 dirHit = (i_Origin - _transform.position).normalized;
		float dot = Vector3.Dot(dirHit, _transform.right);
		Invoke("SetControllable", 2f);

        m_FloorInteract.SetActive(false);
		bIsEnchanting = false;
		m_Mecanim.SetTarget("GetHit");
        if (!ShaderManager.Instance.bLowMode)
        {
            m_CurrentWandAnimType.Play(m_WandAnimation_Off);
        }
        if (m_HP > 0)
		{
        	KnockBack(_transform.position, _rigidbody, i_Origin, mHurtKnockback);
		}
        else
		{
        	Singleton<InputManager>.Instance.DetectionEnable = false;
            if (dot < 0.3f)
                dot = 0;
			else if (dot > 0.7f)
                dot = 1;
            else
                dot = 0.5f;
            Dead();
		}
	}

	/// <summary>
	/// m_IsDead makes the death sequence run once; the endgame with a false argument follows 2 s
	/// later.
	/// </summary>
	public override void Dead()
	{
		if(!m_IsDead)
		{
            m_Mecanim.m_Anim.SetBool("bLoseBack", true);

            Singleton<FeedbackManager>.Instance.addFeedback(_transform, FeedbackManager.FeedbackType.DefaultKill, string.Empty);
            Hud.StopAlert();
            m_IsDead = true;
            Singleton<InputManager>.Instance.DetectionEnable = false;
			Invoke("DoEndgame", 2);
		}
	}

	void DoEndgame()
	{
		Singleton<GameplayManager>.Instance.doEndGame(false);
	}

	public override void UpdateTileData ()
	{
        base.UpdateTileData();

		// Nearby enemies are only activated when the tile index changes.
		if ( mTileIndex != mOldTileIndex )
        {
			mOldTileIndex = mTileIndex;
            Singleton<LevelBuilder>.Instance.ActivateEnemyNearTile(mTileX, mTileY, mTileIndex);
        }
    }

    public void CancelAutoInteract()
    {
        m_AutoInteractWith = null;
    }

    /// <summary>
    /// Shows the interaction ring 0.1 above the object and hides the move marker. It plays the
    /// attack variant when CanInteract is false and the action variant otherwise.
    /// </summary>
    public void StartAutoInteract(InteractiveObject oInteract)
    {
        m_AutoInteractWith = oInteract;
		m_FloorInteract.SetActive(true);
        m_FloorInteract.transform.position = new Vector3(oInteract.transform.position.x, oInteract.transform.position.y + 0.1f, oInteract.transform.position.z);
        m_FloorMarker.SetActive(false);
        if(!oInteract.CanInteract())
        {
            m_FloorInteract.animation.Play("fxInteractiveMarkerAttack");
        }
        else
        {
            m_FloorInteract.animation.Play("fxInteractiveMarkerAction");
        }
       
    }

    /// <summary>
    /// Counts colours holding at least one key, giving 0 to 5, not the total number of keys.
    /// </summary>
    public int getCrystalTotal()
    {
        int crystalCount = 0;
        if (mKeyBlue > 0)
            crystalCount++;
        if (mKeyRed > 0)
            crystalCount++;
        if (mKeyYellow > 0)
            crystalCount++;
        if (mKeyGreen > 0)
            crystalCount++;
        if (mKeyPurple > 0)
            crystalCount++;

        return crystalCount;
    }

    /// <summary>
    /// Ignored while an attack is in progress. When in range, it starts the interaction or reports
    /// that it is impossible.
    /// </summary>
    public void Interact(InteractiveObject i_InteractWith)
    {
        if (CanAttack())
        {
            if (i_InteractWith.IsInRange(_transform.position))
            {
                if (i_InteractWith.CanInteract())
                {
                    m_CurrentInteractWith = i_InteractWith;
                    AttackStart(i_InteractWith.gameObject);
                }
                else
                {
                    m_CurrentInteractWith = i_InteractWith;
                    i_InteractWith.InteractionImpossible();
                }
            }
            else
            {
                // Out of range, the player walks to a point 0.75 of the interaction range short of
                // the object along the horizontal line toward it. For example, with range 4 and
                // the object 10 units east, it stops 3 units west of the object. MoveTo must run
                // before StartAutoInteract because MoveTo clears the auto target.
                Vector3 _Dir = i_InteractWith._transform.position - _transform.position;
                _Dir.y = 0;
                Vector3 wantedPos = i_InteractWith._transform.position - (_Dir.normalized * i_InteractWith.m_InteractRange * 0.75f);
                MoveTo(wantedPos, true);
                StartAutoInteract(i_InteractWith);
            }
        }
    }

    private bool CanAttack()
    {
        return !m_IsAttacking;
    }

    /// <summary>
    /// Expects m_CurrentInteractWith to be set by the caller. An enchantable target loops
    /// "Magic1_LOOP" and calls Attack from a "Magic5" event at 0.1; other targets use "MagicPick"
    /// with an event at 0.5.
    /// </summary>
    private void AttackStart(GameObject i_GameObj)
    {
        if (!m_IsAttacking)
        {
            Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pr_pmp_wand, this.gameObject);
            Singleton<FabricManager>.Instance.StopSFX_3D(FabricManagerID.SoundEvent.pr_pmp_sing, this.gameObject);

			if(m_CurrentInteractWith.m_Type == InteractiveObject.Type.enchantable)
			{
                if (!ShaderManager.Instance.bLowMode)
                {
                    m_CurrentWandAnimType.Play();
                }
                
                Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.pr_pmp_cast);
                m_Mecanim.AddEvent("Magic5", 0.1f, 0, Attack, true);
                m_Mecanim.SetTarget("Magic1_LOOP");
			}
			else
			{
				m_Mecanim.AddEvent("MagicPick", 0.5f, 0, Attack, true);
				m_Mecanim.SetTarget("MagicPick");
			}

			m_IsAttacking = true;
            // Collapsing the path stops movement, and the jam timer restarts.
            m_MoveData.Setup(_transform.position, _transform.position);
            mAttackJamSafetyTimer = 0;

            Vector3 _Dir = i_GameObj.transform.position - _transform.position;
            
            //ForWard
            bool ForwardDir = Vector3.Dot(_Dir.normalized, _transform.forward) > 0.0f;
            // The player only turns when the target is not in front (dot 0 or less).
            if (ForwardDir == false)
            {
                _transform.LookAt(i_GameObj.transform.position);
            }
            //Right
            float dotRight = Vector3.Dot(_Dir.normalized, _transform.right);

			m_FloorInteract.SetActive(true);
            m_FloorInteract.transform.position = new Vector3(i_GameObj.transform.position.x, i_GameObj.transform.position.y + 0.1f, i_GameObj.transform.position.z);
            m_FloorMarker.SetActive(false);
			if(i_GameObj.GetComponent<MovingObject>())
			{
                m_FloorInteract.animation.Play("fxInteractiveMarkerAttack");
			}
			else
            {
                m_FloorInteract.animation.Play("fxInteractiveMarkerAction");
			}

            m_Mecanim.m_Anim.SetFloat("MoveSpeed", 0);
            CurrentSpeed = 0;
        }
    }

    /// <summary>
    /// Enchanting leaves control locked, and the jam timer is paused while enchanting. Any other
    /// interaction ends at once and restores control, with AttackEnd also scheduling
    /// SetControllable 0.5 s later. Both targets are cleared after DoInteraction.
    /// </summary>
    private void Attack(int i_Type)
    {
		if(m_CurrentInteractWith != null)
		{
			if(m_CurrentInteractWith.m_Type == InteractiveObject.Type.enchantable)
			{
				bIsEnchanting = true;
			}
			else
			{
				Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pl_pmk_sword, this.gameObject);
				AttackEnd(0);
				SetControllable();
			}

			m_CurrentInteractWith.DoInteraction();
			m_CurrentInteractWith = null;
            m_AutoInteractWith = null;

        }
    }
	
    /// <summary>
    /// Returns to Idle, plays the wand-off clip outside low mode and restores control after 0.5 s.
    /// </summary>
    public void AttackEnd(int i_Type)
    {
        if (!ShaderManager.Instance.bLowMode)
        {
            m_CurrentWandAnimType.Play(m_WandAnimation_Off);
        }

        m_Mecanim.SetTarget("Idle");
        Invoke("SetControllable", 0.5f);

        Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pr_pmp_succed, this.gameObject);
    }


	/// <summary>
	/// Unlocks movement and interaction, and hides the interaction ring. It is reached directly
	/// from Attack or by Invoke from Hurt and AttackEnd.
	/// </summary>
	void SetControllable()
	{
        m_IsAttacking = false;
        bIsEnchanting = false;
        m_FloorInteract.SetActive(false);
        
    }
}
