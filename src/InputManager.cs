using UnityEngine;

/// <summary>
/// Class that manages inputs.
/// \extends Singleton
/// \ingroup Detection
/// </summary>
public class InputManager : Singleton<InputManager>
{
    /// <summary>
    /// The input type.
    /// </summary>
    public enum InputType
    {
        Click,          /**< Mouse down.            */
        Hold,           /**< Mouse held down.       */
        Release,        /**< Mouse up.              */
    }

    /// <summary>
    /// The camera used to do the detection.
    /// </summary>
    public Camera m_DetectionCamera;

    static int s_RaycastLenght = 50;          //Define the lenght of the raycast
    /// <summary>
    /// These numbers must match the project's layer setup. Each mask below is 1 &lt;&lt; layer:
    /// floor 10 gives 1024, wall 11 gives 2048 and hud 8 gives 256.
    /// </summary>
    static int s_InteractiveLayer = 9;        //Define the Layer used to define the interactive objects
    static int s_FloorLayer = 10;        //Define the Layer used to define the floor
    static int s_WallLayer = 11; //Define the Layer used to define the wall
    static int s_PlayerLayer = 13;
    static int s_EnemyLayer = 14;
	static int s_HudLayer = 8;

    static int s_CollisionInteractive = 1 << s_InteractiveLayer;
    static int s_CollisionFloor     = 1 << s_FloorLayer; //Represents the collision with the ground
    static int s_CollisionWall     = 1 << s_WallLayer;  //Represents the collision with the wall
    static int s_CollisionPlayer     = 1 << s_PlayerLayer;  //Represents the collision with the player
    static int s_CollisionEnemy     = 1 << s_EnemyLayer;  //Represents the collision with the enemies
	static int s_CollisionHud     = 1 << s_HudLayer;

    public static int s_EnvMask      = s_CollisionFloor | s_CollisionWall;
    public static int s_OnMove = s_CollisionFloor | s_CollisionWall | s_CollisionInteractive | s_CollisionEnemy;
	/// <summary>
	/// Only clicks include the hud layer; holds ignore it.
	/// </summary>
	public static int s_OnClickMask = s_CollisionFloor | s_CollisionWall | s_CollisionInteractive | s_CollisionEnemy | s_CollisionHud;

    public static int s_HoldingMask = s_CollisionFloor;
    public static int s_ChargingMask = s_CollisionWall;

    public static int s_ColliderMask = s_CollisionWall | s_CollisionInteractive;

    Vector3 m_OnClickScreenPos;
    Vector3 m_OnHoldScreenPos;
    Vector3 m_OnReleaseScreenPos;
    Vector3 m_3DPressedPos;

    bool m_Pressed = false;
    bool m_IsDetectionEnable = false;

    int m_OnClickLayer = -1;

    /// <summary>
    /// Enables/Disables the input detection.
    /// </summary>
    public bool DetectionEnable
    {
        get
        {
            return m_IsDetectionEnable;
        }
        set
        {
            // Without a camera, detection is forced off whatever value is passed, and the assert
            // fires.
            if(m_DetectionCamera == null)
            {
                DRAVATRODebug.AssertFail (false, "InputManager: No Camera detection has been set.");

                m_IsDetectionEnable = false;
                return;
            }
            m_IsDetectionEnable = value;

            //Disable the detection.
            if(!m_IsDetectionEnable)
            {
                // Dropping the press means a touch that was held before detection was disabled is
                // not treated as a hold once it is enabled again.
                m_Pressed = false;
                return;
            }
        }
    }

    /// <summary>
    /// The inputs 2D Position On Click.
    /// </summary>
    public Vector3 OnClickScreenPos
    {
        get
        {
            return m_OnClickScreenPos;
        }
    }

    /// <summary>
    /// The inputs 2D Position On Hold.
    /// </summary>
    public Vector3 OnHoldScreenPos
    {
        get
        {
            return m_OnHoldScreenPos;
        }
    }

    /// <summary>
    /// The inputs 2D Position On Release.
    /// </summary>
    public Vector3 OnReleaseScreenPos
    {
        get
        {
            return m_OnReleaseScreenPos;
        }
    }

    /// <summary>
    /// Initialisation.
    /// </summary>
    void Start()
    {
        DetectionEnable = true;
        m_Pressed = false;
    }

    void Update()
    {
        // Uses mouse button 0. On touch devices, Unity simulates it from the first touch.
        if((DetectionEnable))
        {
            //Event to detect the OnTouch with the finger ( only one contact ).
            if((Input.GetMouseButtonDown(0)) && (!m_Pressed))
            {
				// A press is ignored if two or more touches are down at that moment.
				if(Input.touchCount < 2)
                {
                    m_OnClickScreenPos = Input.mousePosition;
                    m_OnHoldScreenPos = Vector3.zero;
                    m_Pressed = true;
                    m_OnClickLayer = -1;

                    SendInput(InputType.Click, s_OnClickMask);
				}
            }
                                
            //Event to detect the OnTouch with the finger ( only one contact ).
            if((Input.GetMouseButton(0)) && (m_Pressed))
            {
                // The hold mask depends on what the click hit. A press that started on the player
                // only casts against the floor for dragging; any other press uses the move mask.
                int i_Mask = m_OnClickLayer == s_PlayerLayer ? s_HoldingMask : s_OnMove;

                SendInput(InputType.Hold, i_Mask);

                // Stored after SendInput, so b_Holding compares against the previous frame. On the
                // first hold frame it compares against the Vector3.zero set at click.
                m_OnHoldScreenPos = Input.mousePosition;
            }
            else
            {
                // Runs on any button release while detection is on, even when the press was
                // refused for two touches, so Released must cope with a release that had no press.
                if((Input.GetMouseButtonUp(0)))
                {
                    m_OnReleaseScreenPos = Input.mousePosition;

                    m_Pressed = false;
                    m_OnClickLayer = -1;

                    LevelBuilder.Instance.oPlayer.Released();
                }
            }
        }
    }
                   
    //Method launching physical raycast calculations.
    void SendInput(InputType i_InputType, int i_Mask)
    {
        Ray ray3D = m_DetectionCamera.ScreenPointToRay (Input.mousePosition);

        RaycastHit hit;
        // Only the nearest collider in the mask within 50 units is hit.
        bool i_Touched = Physics.Raycast (ray3D, out hit, s_RaycastLenght, i_Mask);
        if(i_Touched)
        {
            Collider collider = hit.collider;
            int i_Layer = collider.gameObject.layer;

            //Control if it is the first entry of the finger on Touch/Mouse
            //If it is true, we check if the we hit an interactive object ready to be manipulated.
            if(i_InputType == InputType.Click)
            {
                // The layer of the clicked object is kept for the whole press and steers the hold
                // handling.
                m_OnClickLayer = i_Layer;

                if(i_Layer == s_InteractiveLayer)
                {
                    InteractiveObject interactiveObject = hit.collider.gameObject.GetComponent<InteractiveObject>();
                    if(interactiveObject != null)
                    {
                        // Enchantable objects need an Enchantable component. Ones already
                        // enchanted ignore the click.
                        if(interactiveObject.m_Type == InteractiveObject.Type.enchantable)
                        {
                            if(!interactiveObject.GetComponent<Enchantable>().bIsEnchanted)
                            {
                                LevelBuilder.Instance.oPlayer.Interact(interactiveObject);
                            }
                        }
                        else
                        {
                            LevelBuilder.Instance.oPlayer.Interact(interactiveObject);
                        }
                    }
                }
                else if(i_Layer == s_PlayerLayer)
                {
                    LevelBuilder.Instance.oPlayer.CancelMoveTo();
                }
            }

            if(i_InputType == InputType.Hold)
            {
                // True when the pointer moved more than one pixel since the last hold frame,
                // compared as a squared distance: a move of (1,1) gives 2.
                bool b_Holding = (m_OnHoldScreenPos - Input.mousePosition).sqrMagnitude > 1;
                if((i_Layer == s_FloorLayer))
                {
                    if(m_OnClickLayer == s_PlayerLayer)
                    {
                        LevelBuilder.Instance.oPlayer.Holding(hit.point, b_Holding);
                    }
                    else
                    {
                        // A press that did not start on the player becomes a floor drag once the
                        // ray reaches the floor, and each later hold frame sends a new MoveTo.
                        m_OnClickLayer = s_FloorLayer;

                        m_3DPressedPos = hit.point;

                        LevelBuilder.Instance.oPlayer.MoveTo(hit.point, false);
                    } 
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        // Gizmos draw only in the editor and mark the last floor point pressed.
        Gizmos.DrawWireSphere(m_3DPressedPos, 0.1f);
    }
}
