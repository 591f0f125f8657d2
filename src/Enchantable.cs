/*
 * Drives an object that the player enchants by winning a sequence run by SimonzManager, in three
 * variants chosen by flags. A master enchantment plays petal animations through SequenceFeedback
 * and FailFeedback, and it turns oRotateTransform toward the player while the attempt runs. A
 * pegasus gets a random texture and timed step, wing and idle sounds, and it wanders through
 * Update, Freeroam, ChangeDirection and the movement helpers, which share m_MoveData and the speed
 * fields. Any other variant just plays the named clips. EnchantingComplete marks the object
 * enchanted, flags the animators and removes it from LevelBuilder, while EnchantingFailed hurts
 * the player.
 */
using UnityEngine;
using System.Collections.Generic;
using Fabric;

public class Enchantable : InteractiveObject
{

    /// <summary>
    /// Set only by EnchantingComplete; once true, CanInteract refuses and InteractionImpossible
    /// only logs.
    /// </summary>
    public bool bIsEnchanted = false;

    public bool bIsMasterEnchantement = false;

    public bool bIsPegasus = false;

    public Animation _animation;
    public Animation _PolutionAnimation;
    public string s_Enchanted;
    public string s_Disenchanted;
    public string s_processing;
    public string s_Failed;

    public Texture[] oPegaseTexture; 
    public SkinnedMeshRenderer oSkinMeshes;
    string m_PolutionAnimationClear = "fxObjectiveEnchantOUT";
  
	/// <summary>
	/// These four values go unchanged to SimonzManager.StartSimonz; mSequenceRepeat also picks the
	/// petal layout in SequenceFeedback.
	/// </summary>
	public float mSequenceTime;
	public int mSequenceLenght;
	public int mSequenceRepeat;
	public int mSequenceRepeatAdd;

    public FaceCamera oFaceCamera;
    public GameObject oMissingFx;
    public GameObject oCrystalMissing_1;
    public GameObject oCrystalMissing_2;
    public GameObject oCrystalMissing_3;
    public GameObject oCrystalMissing_4;
    public GameObject oCrystalMissing_5;
 

    //Anim Parameters
    public bool bAnimEnchanted = false;

    //Anim
    public Animator m_Animator;

    public MecanimControl m_Mecanim;
    //Anim esclave
    public Animator[] oPegaseList;
    public Animator[] oPrincessList;

    /// <summary>
    /// DressPrincess shows one entry per non-empty array. Slot 1 can receive index 0 or 1, slot 2
    /// up to 2 and slot 3 up to 3, so these arrays need at least 2, 3 and 4 entries.
    /// </summary>
    public GameObject[] m_Princess_1_GameObj;
    public GameObject[] m_Princess_2_GameObj;
    public GameObject[] m_Princess_3_GameObj;

    //Master anim
    public Animation oPetal_1;
    public Animation oPetal_2;
    public Animation oPetal_3;
    public Animation oPetal_4;
    public Animation oPetal_5;
    public Animation oPetal_6;



	/// <summary>
	/// Seconds of roaming before the next direction change; it starts at 1, so a pegasus first
	/// moves after one second of roaming, and Freeroam then rerolls it.
	/// </summary>
	private float mTimeWaitToDo = 1.0f;

    public Transform oRotateTransform;
    public GameObject oCrystalFx;

    /// <summary>
    /// True from a master DoInteraction until the attempt completes or fails; Update turns
    /// oRotateTransform toward the player only while it is set.
    /// </summary>
    bool bIsEnchanting = false;

    public Animation oProcess;
    public Animation oUnleash;

    public GameObject oShadows;

    private float mTimeWait;

    private float mTargetX;
    private float mTargetY;
    private bool bIsMoving = false;
	
	private Vector3 mTargetPosition = Vector3.zero;

    /// <summary>
    /// Holds a pegasus still for six seconds after a successful enchantment.
    /// </summary>
    private bool bLockInPlace;

    #region MOVEMENT_VARIABLES
    private float m_CurrentDirAnimSpeed = 0.0f;
    private float m_CurrentMoveAnimSpeed = 0.0f;

    [HideInInspector]
    public MoveData m_MoveData;

    private float m_MinSpeed = 0.0f;
    private float m_MaxSpeed = 3.0f;
    private float m_CurrentSpeed = 0.0f;

    private float m_AccSpeed = 3.0f;
    private float m_RotateSpeed = 20.0f;
    /// <summary>
    /// Distance from the target at which slowing down begins; see UpdateMovingSpeed.
    /// </summary>
    private float m_WantedSpeedAtDistance = 1.0f;
    #endregion


    string animSuccess = "animPetal_EnchantSuccess";
    string animClose = "animPetal_Close";
    string animEnchant = "animPetal_Enchant";
    string animEnchantFail = "animPetal_EnchantFail";
    string animProcessIN = "fxEnchantProcessIN";
    string animProcessOUT = "fxEnchantProcessOUT";

    public override void DoInteraction()
    {
		// Every variant hands its sequence settings to SimonzManager; the feedback below only
		// decorates the start.
		Singleton<SimonzManager>.Instance.StartSimonz (this, this.mNeededCrystal, 
		                                               this.mSequenceLenght, 
		                                               this.mSequenceTime, 
		                                               this.mSequenceRepeat, 
		                                               this.mSequenceRepeatAdd);

        if (bIsMasterEnchantement)
        {
            // Step 0 opens the process effect and the first petals; the rotation speed drops from
            // 20 to 10 for the turn toward the player.
            SequenceFeedback(0);
            m_RotateSpeed = 10.0f;
            bIsEnchanting = true;
        }
        else
        {
            _animation.Play(s_processing);
        }
    }

    public override void Awake()
    {
        base.Awake();
		
        if (bIsPegasus)
        {
            // The float overload may return either bound, so the first idle sound comes 5 to 15
            // seconds in; IdleHorseSound then keeps rescheduling itself.
            float m_Rand = Random.Range(5f, 15f);

            Invoke("IdleHorseSound", m_Rand);
            Debug.Log("Start IdleHorseSound");

            // The int overload excludes its upper bound, so an index from 0 to 3 is picked and
            // oPegaseTexture needs at least four entries.
            oSkinMeshes.material.mainTexture = oPegaseTexture[Random.Range(0,4)];
        }

        if(bIsMasterEnchantement)
        {
            DressPrincess();
        }
    }


    public void Start()
    {
        if (bIsPegasus)
        {
            SetAnimTimerSound();
        }
    }
	
    /// <summary>
    /// Plays the locked sound and shows oMissingFx with one crystal marker per needed crystal for
    /// two seconds, so mNeededCrystal 3 shows markers 1 to 3. Because the pending hide is cancelled
    /// first, a repeat call while the marker shows restarts the two-second timer.
    /// </summary>
    public override void InteractionImpossible()
    {
        if (this.bIsEnchanted)
        {
			Debug.Log("InteractionImpossible : Already Enchanted");
        }
        else
        {
            //Second, turn on the bad key activation
            Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmk_doorLocked);
            CancelInvoke("StopMissingAnim");
            oMissingFx.SetActive(true);

            oCrystalMissing_1.SetActive(false);
            oCrystalMissing_2.SetActive(false);
            oCrystalMissing_3.SetActive(false);
            oCrystalMissing_4.SetActive(false);
            oCrystalMissing_5.SetActive(false);

            Invoke("StopMissingAnim", 2.0f);
            oFaceCamera.LookAtCamera();

            switch (mNeededCrystal)
            {
                case 1:

                    oCrystalMissing_1.SetActive(true);

                    break;

                case 2:
                    oCrystalMissing_1.SetActive(true);
                    oCrystalMissing_2.SetActive(true);

                    break;

                case 3:
                    oCrystalMissing_1.SetActive(true);
                    oCrystalMissing_2.SetActive(true);
                    oCrystalMissing_3.SetActive(true);
                    break;

                case 4:
                    oCrystalMissing_1.SetActive(true);
                    oCrystalMissing_2.SetActive(true);
                    oCrystalMissing_3.SetActive(true);
                    oCrystalMissing_4.SetActive(true);
                    break;

                case 5:
                    oCrystalMissing_1.SetActive(true);
                    oCrystalMissing_2.SetActive(true);
                    oCrystalMissing_3.SetActive(true);
                    oCrystalMissing_4.SetActive(true);
                    oCrystalMissing_5.SetActive(true);
                    break;

            }
        }

    }

    void StopMissingAnim()
    {
        oMissingFx.SetActive(false);
    }

    /// <summary>
    /// Only the crystal count and the enchanted flag matter, so an already enchanted object never
    /// accepts another attempt.
    /// </summary>
    public override bool CanInteract()
    {
        //yes, each can with 1 key...
        bool m_bCanInteract = false;
        if (Singleton<LevelBuilder>.Instance.oPlayer.getCrystalTotal() >= mNeededCrystal)
        {
            m_bCanInteract = true;
        }

        if (bIsEnchanted)
        {
            m_bCanInteract = false;
        }

        return m_bCanInteract;
    }

    /// <summary>
    /// Feedback plays before bIsEnchanting clears, which also stops the master's turn toward the
    /// player. Removal from LevelBuilder waits five seconds for a master and happens at once
    /// otherwise.
    /// </summary>
    public void EnchantingComplete()
    {
        if (bIsPegasus)
        {   
            // An enchanted pegasus wanders faster, 7.5 instead of 3; since UpdateAnimationValues
            // divides by MaxSpeed, the same speed now yields a lower mSpeed value.
            MaxSpeed = 7.5f;
            
        }
        if (bIsMasterEnchantement)
        {
            // The final step is one past the repeat count; e.g. mSequenceRepeat 3 calls step 4,
            // which completes petals 3 and 4 and fires the unleash and crystal effects.
            SequenceFeedback(mSequenceRepeat + 1);
        }
        else
        {
            if (bIsPegasus)
            {
                oShadows.SetActive(true);
            }
            _PolutionAnimation.Play(m_PolutionAnimationClear);
            _animation.Play(s_Enchanted);
        }
        bIsEnchanting = false;
        bIsEnchanted = true;
        
        Singleton<LevelBuilder>.Instance.oPlayer.AttackEnd(0);

        if (bIsMasterEnchantement)
        {
            Invoke("RemoveEnchantable", 5.0f);
        }
        else
        {
            RemoveEnchantable();
        }

        if (bAnimEnchanted)
        {
            m_Animator.SetBool("bEnchanted", true);
        }

        foreach (Animator oAnim in oPegaseList)
        {
            oAnim.SetBool("bEnchanted", true);
        }

        foreach (Animator oAnim in oPrincessList)
        {
            oAnim.SetBool("bWin", true);
        }



        Singleton<TutorialManager>.Instance.OpenDoor();
        // Keeps a pegasus from roaming for six seconds; LockFasle clears the lock.
        bLockInPlace = true;
        Invoke("LockFasle", 6f);
        
    }

    void LockFasle()
    {
        bLockInPlace = false;
    }

    /// <summary>
    /// Ends a failed attempt without touching bIsEnchanted, so CanInteract can accept a new try;
    /// the player takes 1 damage from this object's position.
    /// </summary>
    public void EnchantingFailed()
    {
        //ooopss
        bIsEnchanting = false;
        if (bIsMasterEnchantement)
        {
            FailFeedback();
           
        }
        else
        {
            _animation.Play(s_Failed);
            
        }

		Singleton<LevelBuilder>.Instance.oPlayer.Hurt(1, _transform.position);
    }

    void RemoveEnchantable()
    {
        Singleton<LevelBuilder>.Instance.RemoveEnchantable(this);
    }

    /// <summary>
    /// Fills three princess slots with the three indices from 0 to 3 other than the equipped one,
    /// in ascending order. For an equipped index of 1 the list is 0, 2, 3, so slot 1 shows entry 0,
    /// slot 2 entry 2 and slot 3 entry 3. An equipped value outside 0 to 3 keeps all four indices,
    /// and the slots take 0, 1 and 2.
    /// </summary>
    void DressPrincess()
    {
        Debug.Log("Dress FUCKING Princess");
        List<int> m_PrincessList = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            if (i != Singleton<EquipmentManager>.Instance.m_Equip_Princess)
            {
                m_PrincessList.Add(i);
            }
        }

        if (m_Princess_1_GameObj.Length > 0)
        {
            // Every entry is hidden first so that only the chosen one ends up visible.
            foreach (GameObject oPrincess in m_Princess_1_GameObj)
            {
                oPrincess.SetActive(false);
            }

            m_Princess_1_GameObj[m_PrincessList[0]].SetActive(true);
        }

        if (m_Princess_2_GameObj.Length > 0)
        {
            foreach (GameObject oPrincess in m_Princess_2_GameObj)
            {
                oPrincess.SetActive(false);
            }

            m_Princess_2_GameObj[m_PrincessList[1]].SetActive(true);
        }

        if (m_Princess_3_GameObj.Length > 0)
        {
            foreach (GameObject oPrincess in m_Princess_3_GameObj)
            {
                oPrincess.SetActive(false);
            }

            m_Princess_3_GameObj[m_PrincessList[2]].SetActive(true);
        }
    }

    #region Enchant FX
    /// <summary>
    /// Plays the petal animations for one step of a master sequence; mSequenceRepeat picks layout
    /// 2, 3 or 4. The last step, numbered mSequenceRepeat + 1, closes the process effect, plays
    /// oUnleash and shows oCrystalFx. With 2, step 0 starts petals 1 and 6, step 1 completes them
    /// and starts 2 and 5, step 2 completes those and starts 3 and 4, and step 3 finishes. Any
    /// other repeat value plays only step 0's process effect.
    /// </summary>
    public void SequenceFeedback(int _currentSequence)
    {
        switch (_currentSequence)
        {
            case 0:
                oProcess.Play(animProcessIN);
                switch (mSequenceRepeat)
                {
                    case 2:
                        oPetal_1.Play(animEnchant);
                        oPetal_6.Play(animEnchant);
                        break;

                    case 3:
                        oPetal_1.Play(animEnchant);
                        break;

                    case 4:
                        oPetal_1.Play(animEnchant);
                        break;
                }
                break;

            case 1:
                switch (mSequenceRepeat)
                {
                    case 2:
                        oPetal_1.Play(animSuccess);
                        oPetal_6.Play(animSuccess);
                        oPetal_2.Play(animEnchant);
                        oPetal_5.Play(animEnchant);
                        break;

                    case 3:
                        oPetal_1.Play(animSuccess);
                        oPetal_6.Play(animEnchant);
                        break;

                    case 4:
                        oPetal_1.Play(animSuccess);
                        oPetal_6.Play(animEnchant);
                        break;
                }
                break;

            case 2:
                switch (mSequenceRepeat)
                {
                    case 2:
                        oPetal_2.Play(animSuccess);
                        oPetal_5.Play(animSuccess);
                        oPetal_3.Play(animEnchant);
                        oPetal_4.Play(animEnchant);

                        break;

                    case 3:
                        oPetal_2.Play(animEnchant);
                        oPetal_5.Play(animEnchant);
                        oPetal_6.Play(animSuccess);
                        break;

                    case 4:

                        oPetal_2.Play(animEnchant);
                        oPetal_6.Play(animSuccess);
                        break;
                }
                break;

            case 3:
                switch (mSequenceRepeat)
                {
                    case 2:
                        oPetal_3.Play(animSuccess);
                        oPetal_4.Play(animSuccess);
                        oProcess.Play(animProcessOUT);
                        oUnleash.Play();
                        oCrystalFx.SetActive(true);
                        break;

                    case 3:
                        oPetal_2.Play(animSuccess);
                        oPetal_5.Play(animSuccess);
                        oPetal_3.Play(animEnchant);
                        oPetal_4.Play(animEnchant);
                        break;

                    case 4:
                        oPetal_2.Play(animSuccess);
                        oPetal_5.Play(animEnchant);
                        break;
                }
                break;

            case 4:
                switch (mSequenceRepeat)
                {
                    case 3:
                        oPetal_3.Play(animSuccess);
                        oPetal_4.Play(animSuccess);
                        oProcess.Play(animProcessOUT);
                        oUnleash.Play();
                        oCrystalFx.SetActive(true);
                        break;

                    case 4:
                        oPetal_5.Play(animSuccess);
                        oPetal_3.Play(animEnchant);
                        oPetal_4.Play(animEnchant);
                        break;
                }
                break;

            case 5:

                switch (mSequenceRepeat)
                {
                    case 4:
                        oPetal_3.Play(animSuccess);
                        oPetal_4.Play(animSuccess);
                        oProcess.Play(animProcessOUT);
                        oUnleash.Play();
                        oCrystalFx.SetActive(true);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Sends all six petals to their fail clip and closes the process effect, whatever step the
    /// sequence had reached.
    /// </summary>
    void FailFeedback()
    {
        oProcess.Play(animProcessOUT);
        oPetal_1.Play(animEnchantFail);
        oPetal_2.Play(animEnchantFail);
        oPetal_3.Play(animEnchantFail);
        oPetal_4.Play(animEnchantFail);
        oPetal_5.Play(animEnchantFail);
        oPetal_6.Play(animEnchantFail);

    }
    #endregion

    #region magic
    /// <summary>
    /// Accessors read by the movement and animation helpers below; EnchantingComplete raises
    /// MaxSpeed.
    /// </summary>
    public MoveData MovementData
    {
        get { return m_MoveData; }
    }

    public float MinSpeed
    {
        get { return m_MinSpeed; }
        set { m_MinSpeed = value; }
    }

    public float MaxSpeed
    {
        get { return m_MaxSpeed; }
        set { m_MaxSpeed = value; }
    }

    public float CurrentSpeed
    {
        get { return m_CurrentSpeed; }
        set { m_CurrentSpeed = value; }
    }

    public float AccSpeed
    {
        get { return m_AccSpeed; }
        set { m_AccSpeed = value; }
    }

    public float RotateSpeed
    {
        get { return m_RotateSpeed; }
        set { m_RotateSpeed = value; }
    }

    #region FMLLol
    /// <summary>
    /// Registers the step and wing sound callbacks with m_Mecanim at the listed keys and points;
    /// adding a sound means adding a line with the same key and a new point. Start calls this only
    /// for a pegasus.
    /// </summary>
    private void SetAnimTimerSound()
    {
        m_Mecanim.AddEvent(1332463018, 0.29f, 0, HorseStepSound);
        m_Mecanim.AddEvent(1332463018, 0.30f, 0, HorseStepSound);

        m_Mecanim.AddEvent(1332463018, 0.36f, 0, HorseWingsSound);
        m_Mecanim.AddEvent(1332463018, 0.48f, 0, HorseWingsSound);

        m_Mecanim.AddEvent(1332463018, 0.64f, 0, HorseStepSound);
        m_Mecanim.AddEvent(1332463018, 0.65f, 0, HorseStepSound);
        m_Mecanim.AddEvent(1332463018, 0.67f, 0, HorseWingsSound);
        m_Mecanim.AddEvent(1332463018, 0.74f, 0, HorseStepSound);
        m_Mecanim.AddEvent(1332463018, 0.88f, 0, HorseStepSound);

        m_Mecanim.AddEvent(1780145193, 0.06f, 0, HorseStepSound);
        m_Mecanim.AddEvent(1780145193, 0.07f, 0, HorseWingsSound);

        m_Mecanim.AddEvent(1780145193, 0.11f, 0, HorseWingsSound);
        m_Mecanim.AddEvent(1780145193, 0.14f, 0, HorseWingsSound);
        m_Mecanim.AddEvent(1780145193, 0.2f, 0, HorseWingsSound);
        m_Mecanim.AddEvent(1780145193, 0.23f, 0, HorseWingsSound);

        m_Mecanim.AddEvent(1780145193, 0.28f, 0, HorseStepSound);
        m_Mecanim.AddEvent(1780145193, 0.36f, 0, HorseStepSound);
        
        m_Mecanim.AddEvent(81563449, 0.2f, 0, HorseStepSound);
        m_Mecanim.AddEvent(81563449, 0.5f, 0, HorseStepSound);
        m_Mecanim.AddEvent(81563449, 0.7f, 0, HorseStepSound);
        m_Mecanim.AddEvent(81563449, 0.95f, 0, HorseStepSound);

        m_Mecanim.AddEvent(-827840423, 0.01f, 0, HorseWingsSound);
        m_Mecanim.AddEvent(-827840423, 0.13f, 0, HorseStepSound);
        m_Mecanim.AddEvent(-827840423, 0.14f, 0, HorseStepSound);
        m_Mecanim.AddEvent(-827840423, 0.16f, 0, HorseWingsSound);
        m_Mecanim.AddEvent(-827840423, 0.29f, 0, HorseStepSound);
        m_Mecanim.AddEvent(-827840423, 0.30f, 0, HorseStepSound);
        m_Mecanim.AddEvent(-827840423, 0.40f, 0, HorseWingsSound);

        m_Mecanim.AddEvent(-827840423, 0.56f, 0, HorseWingsSound);
        m_Mecanim.AddEvent(-827840423, 0.70f, 0, HorseWingsSound);
        m_Mecanim.AddEvent(-827840423, 0.82f, 0, HorseWingsSound);
        m_Mecanim.AddEvent(-827840423, 0.99f, 0, HorseStepSound);
    }

    /// <summary>
    /// m_type is ignored; the sound plays in 3D at this object.
    /// </summary>
    private void HorseStepSound(int m_type)
    {
        Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.peg_pmp_step, gameObject);
    }

    private void HorseWingsSound(int m_type)
    {
        Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.peg_pmp_wings, gameObject);
    }

    /// <summary>
    /// Plays one idle sound and schedules the next one 5 to 15 seconds later, forming a chain that
    /// lasts as long as Invoke keeps firing for this object.
    /// </summary>
    private void IdleHorseSound()
    {
        Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pl_pmp_horse_idle, gameObject);
        float m_Rand = Random.Range(5f, 15f);

        Invoke("IdleHorseSound", m_Rand);
    }
    #endregion
    /// <summary>
    /// A pegasus roams only when the player is neither auto-interacting nor interacting with it,
    /// the player is not enchanting, and the post-success lock is off. Otherwise its speed and the
    /// mSpeed parameter are forced to zero each frame.
    /// </summary>
    private void Update()
    {
        if (bIsPegasus)
        {
            
            if (Singleton<LevelBuilder>.Instance.oPlayer.m_AutoInteractWith != this
                && Singleton<LevelBuilder>.Instance.oPlayer.m_CurrentInteractWith != this
                && !Singleton<LevelBuilder>.Instance.oPlayer.bIsEnchanting && !bLockInPlace)
            {
                Freeroam();
                UpdateAnimationValues();
            }
            else
            {
                m_CurrentSpeed = 0.0f;
                m_Animator.SetFloat("mSpeed", 0.0f);
            }
        }


        if (bIsMasterEnchantement)
        {
            if (bIsEnchanting)
            {
                UpdateLookAtShrine(Singleton<LevelBuilder>.Instance.oPlayer._transform.position);
            }
        }
    }

    /// <summary>
    /// The wait timer keeps counting during a move, so a new direction can replace the current one
    /// before it is reached. Each new wait is an int from 20 to 49 divided by 10, i.e. 2.0 to 4.9
    /// seconds.
    /// </summary>
    void Freeroam()
    {
        mTimeWait += Time.deltaTime;

        if (mTimeWait > mTimeWaitToDo)
        {
            // Wahoo move me
            ChangeDirection();

            bIsMoving = true;

            mTimeWait = 0;
            mTimeWaitToDo = Random.Range(20, 50) / 10f;
        }

        if (bIsMoving)
        {

            // Arrival stops the move and zeroes the speed; otherwise the speed eases toward the
            // distance-based target.
            if (!UpdateMovement())
            {
                bIsMoving = false;
                m_CurrentSpeed = 0.0f;
                m_Animator.SetFloat("mSpeed", 0.0f);
            }
            else
            {
                UpdateMovingSpeed();
            }
        }
    }

    /// <summary>
    /// Picks a point up to 15 units away on x and z at the same height, and retries with a fresh
    /// point whenever StartMoveTo rejects it.
    /// </summary>
    void ChangeDirection()
    {
        
        mTargetPosition = _transform.position;
        mTargetX = Random.Range(-15f, 15f);
        mTargetY = Random.Range(-15f, 15f);

        mTargetPosition.x += mTargetX;
        mTargetPosition.z += mTargetY;

        if (!StartMoveTo(mTargetPosition))
        {
            ChangeDirection();
        }
    }

    #region MOVEMENT_FUNCTIONS
    /// <summary>
    /// Aims m_MoveData at the target and casts a ray from 0.05 above the start, along the path,
    /// against InputManager.s_OnMove. On a hit, the target is pulled back to 0.25 before the hit
    /// point at the target's height and accepted only if it is more than about 0.32 units (squared
    /// 0.1) away. A wall 5 units off gives a 4.75 target, while a wall 0.3 off gives 0.05 and the
    /// move is rejected.
    /// </summary>
    protected bool StartMoveTo(Vector3 i_MoveTo)
    {
        m_MoveData.Setup(_transform.position, i_MoveTo);


        RaycastHit rh;
        Vector3 movingVecToApplyStart = m_MoveData.m_From + Vector3.up * 0.05f;
        bool wallHit = Physics.Raycast(movingVecToApplyStart, m_MoveData.m_Dir, out rh, m_MoveData.m_Distance, InputManager.s_OnMove);

        if (wallHit)
        {
            // Update my destination
            Vector3 finalVec = rh.point - m_MoveData.m_Dir * 0.25f;
            finalVec.y = i_MoveTo.y;

            // Check distance between final vec and me
            float sqrDist = (_transform.position - finalVec).sqrMagnitude;
            if (sqrDist > 0.1f)
            {
                wallHit = false;
                m_MoveData.Setup(_transform.position, finalVec);
            }
        }

        return (!wallHit);
    }

    /// <summary>
    /// Turns and steps toward m_MoveData.m_To, then returns false once within about 0.22 units
    /// (squared 0.05) or once the target lies behind the stored direction, which catches an
    /// overshoot in a long frame.
    /// </summary>
    protected bool UpdateMovement(bool bStopAtTarget = true)
    {
        UpdateLookAt(m_MoveData.m_To); //Find who to look at

        UpdatePosition(m_MoveData.m_To);

        Vector3 newVec = (m_MoveData.m_To - _transform.position);

        bool reachDestination = (newVec.sqrMagnitude <= 0.05f || Vector3.Dot(m_MoveData.m_Dir, newVec.normalized) <= 0.0f);

        return (!reachDestination);
    }

    protected void UpdatePosition(Vector3 i_FinalPos)
    {
        // Moves along the direction fixed at StartMoveTo, not along the current facing, at
        // CurrentSpeed units per second.
        _transform.position += m_MoveData.m_Dir * (Time.deltaTime * m_CurrentSpeed);
    }

    /// <summary>
    /// The target speed scales with the distance left, clamped to WantedSpeedAtDistance: full
    /// MaxSpeed beyond 1 unit and linear below it. With 0.5 left, MinSpeed 0 and MaxSpeed 3, the
    /// target is 1.5, and CurrentSpeed closes a deltaTime * AccSpeed fraction of the gap each
    /// frame.
    /// </summary>
    protected void UpdateMovingSpeed()
    {
        float dist = (MovementData.m_To - _transform.position).magnitude;
        dist = Mathf.Clamp(dist, 0.0f, WantedSpeedAtDistance);


        float percent = Mathf.Clamp01(dist / WantedSpeedAtDistance);

        float wantedSpeed = Mathf.Lerp(MinSpeed, MaxSpeed, percent);
        m_CurrentSpeed = Mathf.Lerp(m_CurrentSpeed, wantedSpeed, Time.deltaTime * AccSpeed);
    }

    public float WantedSpeedAtDistance
    {
        get { return m_WantedSpeedAtDistance; }
        set { m_WantedSpeedAtDistance = value; }
    }
    #endregion

    #region ROTATION_FUNCTIONS
    /// <summary>
    /// Eases the facing toward the target by deltaTime * RotateSpeed per frame; at 20 and 60 frames
    /// a second, that is about a third of the remaining turn.
    /// </summary>
    protected void UpdateLookAt(Vector3 i_LookAt)
    {
        Vector3 realLook = (i_LookAt - _transform.position).normalized;
        _transform.forward = Vector3.Lerp(_transform.forward, realLook, Time.deltaTime * RotateSpeed);
    }

    /// <summary>
    /// Applies the same easing to oRotateTransform, toward the point Update passes in, the player's
    /// position.
    /// </summary>
    protected void UpdateLookAtShrine(Vector3 i_LookAt)
    {
        Vector3 realLook = (i_LookAt - oRotateTransform.position).normalized;
        oRotateTransform.forward = Vector3.Lerp(oRotateTransform.forward, realLook, Time.deltaTime * RotateSpeed);
    }

    #endregion

    #region ANIMATION_FUNCTIONS

    /// <summary>
    /// The direction value is ±1 by side when the facing differs from the path by more than about
    /// 26 degrees (dot 0.9). Otherwise it is 1 - |dot| with the side's sign, so a dot of 0.95 on
    /// the right gives 0.05. The animator receives the speed above MinSpeed divided by MaxSpeed and
    /// clamped to 0..1, so 1.5 of 3 gives 0.5.
    /// </summary>
    private void UpdateAnimationValues()
    {

        float forwardDot = Vector3.Dot(_transform.forward, MovementData.m_Dir);
        float rightDot = Vector3.Dot(_transform.right, MovementData.m_Dir);

        float wantedAnimSpeed = 0.0f;

        if (forwardDot <= 0.9f)
        {
            wantedAnimSpeed = (rightDot >= 0.0f) ? 1.0f : -1.0f;
        }
        else
        {
            wantedAnimSpeed = 1.0f - Mathf.Abs(forwardDot);
            wantedAnimSpeed *= (rightDot >= 0.0f) ? 1.0f : -1.0f;
        }

        m_CurrentDirAnimSpeed = Mathf.Lerp(m_CurrentDirAnimSpeed, wantedAnimSpeed, RotateSpeed * Time.deltaTime);

        m_CurrentMoveAnimSpeed = Mathf.Clamp(CurrentSpeed - MinSpeed, 0.0f, CurrentSpeed) / MaxSpeed;
        m_CurrentMoveAnimSpeed = Mathf.Clamp(m_CurrentMoveAnimSpeed, 0.0f, 1.0f);
        m_Animator.SetFloat("mSpeed", m_CurrentMoveAnimSpeed);
    }

    #endregion

    #region COLLISION_FUNCTIONS

    /// <summary>
    /// Any contact on the Floor, Wall, Interactive or Enemy layer pushes this object away from the
    /// first contact point with an impulse of 0.25. It also stops the current move and sets the
    /// next roam 1.0 to 2.9 seconds away.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Floor")
            || collision.gameObject.layer == LayerMask.NameToLayer("Wall")
            || collision.gameObject.layer == LayerMask.NameToLayer("Interactive")
            || collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            KnockBack(_transform.position, this.rigidbody, collision.contacts[0].point, 0.25f);

            mTimeWaitToDo = Random.Range(10, 30) / 10f;
            mTimeWait = 0;
            bIsMoving= false;
            CurrentSpeed = 0.0f;
        }
    }

    /// <summary>
    /// The impulse points from the origin point to the object and has magnitude i_Force regardless
    /// of distance.
    /// </summary>
    public void KnockBack(Vector3 i_ObjToKnockback, Rigidbody i_Victim, Vector3 i_OriginImpulse, float i_Force)
    {
        Debug.Log("KNOCKBACK ON PEGASE!!!!");
        Vector3 impulse = i_ObjToKnockback - i_OriginImpulse;

        i_Victim.AddForce(impulse.normalized * i_Force, ForceMode.Impulse);
    }

    #endregion

    /// <summary>
    /// Path snapshot taken by StartMoveTo; m_Dir stays fixed for the whole move. Setup with equal
    /// points gives zero direction and distance, since Unity normalizes a zero vector to zero.
    /// </summary>
    public struct MoveData
    {
        public Vector3 m_From;
        public Vector3 m_To;
        public Vector3 m_Dir;

        public float m_Distance;

        public void Setup(Vector3 i_From, Vector3 i_To)
        {
            m_From = i_From;
            m_To = i_To;
            m_Dir = (i_To - i_From).normalized;
            m_Distance = (i_To - i_From).magnitude;
        }
    }

    #endregion
}
