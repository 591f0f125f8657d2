/*
 * Holds the shared builder helpers, the scene builders and the level table used by the partial
 * class's other files. Register maps three scene names to builders and calls the window and level
 * registration. Once those paths are registered, BuildGameplay and the window builders fetch
 * prefabs by path through Resources.Load. The helpers create named children at local offsets,
 * inactive objects, labels with optional localization, buttons, clip sets, box colliders and
 * paired fade tweens. The launcher scene puts all application managers on one root and fills
 * equipment prices and the three-level table.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scene and prefab content that Unity keeps in its scene and prefab assets, built in code:
/// only the objects, components, layers, colliders, inspector values and references the scripts
/// use. Meshes, textures, sounds and animation clips are blank placeholders.
/// </summary>
public static partial class SceneContent
{
    /// <summary>
    /// Layer numbers that builders assign to GameObject.layer. These values are the only link
    /// between the built objects and any layer mask made from the same numbers.
    /// </summary>
    public const int LAYER_INTERACTIVE = 9;
    public const int LAYER_FLOOR = 10;
    public const int LAYER_WALL = 11;
    public const int LAYER_PLAYER = 13;

    public static void Register()
    {
        EngineHost.RegisterScene("ApplicationLauncher", BuildApplicationLauncher);
        // The Navigation scene has an empty builder, so this class adds no objects to it.
        EngineHost.RegisterScene("Navigation", delegate { });
        EngineHost.RegisterScene("Gameplay", BuildGameplay);
        RegisterWindows();
        RegisterLevelPrefabs();
    }

    /// <summary>
    /// The parent is set before localPosition, so the offsets are relative to the parent; with no
    /// parent the position is in world space. For example, Obj("Spawn", room, 4, 0, -4) sits at (4,
    /// 0, -4) relative to the room.
    /// </summary>
    static GameObject Obj(string i_Name, Transform i_Parent, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject _Obj = new GameObject(i_Name);
        if (i_Parent != null)
        {
            _Obj.transform.parent = i_Parent;
        }
        _Obj.transform.localPosition = new Vector3(x, y, z);
        return _Obj;
    }

    /// <summary>
    /// The object is deactivated right after creation, so it and its children stay hidden until a
    /// script activates them.
    /// </summary>
    static GameObject Hidden(string i_Name, Transform i_Parent)
    {
        GameObject _Obj = Obj(i_Name, i_Parent);
        _Obj.SetActive(false);
        return _Obj;
    }

    /// <summary>
    /// Names are 1-based while indices start at 0: Hiddens("Wand", root, 4) makes Wand1 to Wand4 at
    /// indices 0 to 3.
    /// </summary>
    static GameObject[] Hiddens(string i_Name, Transform i_Parent, int i_Count)
    {
        GameObject[] _Objs = new GameObject[i_Count];
        for (int i = 0; i < i_Count; i++)
        {
            _Objs[i] = Hidden(i_Name + (i + 1), i_Parent);
        }
        return _Objs;
    }

    /// <summary>
    /// A LocalizedAsset pointing back at this label is added only when an ID is given. Labels
    /// without an ID are left for scripts to fill.
    /// </summary>
    static UILabel Label(Transform i_Parent, string i_Name, string i_LocalizedID = null)
    {
        UILabel _Label = Obj(i_Name, i_Parent).AddComponent<UILabel>();
        if (i_LocalizedID != null)
        {
            LocalizedAsset _Localized = _Label.gameObject.AddComponent<LocalizedAsset>();
            _Localized.m_LocalizeTarget = _Label;
            _Localized.m_LocalizedID = i_LocalizedID;
        }
        return _Label;
    }

    /// <summary>
    /// Records i_Target and i_Function on the button and always adds a UISprite on the button's own
    /// object, which BuildOptionPopup and BuildPausePopup read back. A child "Label" is added only
    /// when a localization ID is given, so callers that need a label without one add it themselves.
    /// </summary>
    static UIButton Button(Transform i_Parent, string i_Name, GameObject i_Target, string i_Function, string i_LocalizedID = null)
    {
        UIButton _Button = Obj(i_Name, i_Parent).AddComponent<UIButton>();
        _Button.target = i_Target;
        _Button.functionName = i_Function;
        _Button.gameObject.AddComponent<UISprite>();
        if (i_LocalizedID != null)
        {
            Label(_Button.transform, "Label", i_LocalizedID);
        }
        return _Button;
    }

    /// <summary>
    /// Adds each named clip with the value 1, in argument order.
    /// </summary>
    static Animation Anim(GameObject i_Obj, params string[] i_Clips)
    {
        Animation _Anim = i_Obj.AddComponent<Animation>();
        foreach (string _Clip in i_Clips)
        {
            _Anim.AddClip(_Clip, 1f);
        }
        return _Anim;
    }

    /// <summary>
    /// The collider is solid unless i_Trigger is true.
    /// </summary>
    static BoxCollider Box(GameObject i_Obj, Vector3 i_Center, Vector3 i_Size, bool i_Trigger = false)
    {
        BoxCollider _Box = i_Obj.AddComponent<BoxCollider>();
        _Box.center = i_Center;
        _Box.size = i_Size;
        _Box.isTrigger = i_Trigger;
        return _Box;
    }

    /// <summary>
    /// Every faded window gets two disabled TweenAlpha components, one per fade event group. Each
    /// reports back to the window itself through its named callback.
    /// </summary>
    static void Fades(GameObject i_Window)
    {
        Tween(i_Window, EVENT_ID.MSG_FADE_IN, "OnFadeInComplete");
        Tween(i_Window, EVENT_ID.MSG_FADE_OUT, "OnFadeOutComplete");
    }

    static void Tween(GameObject i_Window, EVENT_ID i_Group, string i_Call)
    {
        TweenAlpha _Tween = i_Window.AddComponent<TweenAlpha>();
        _Tween.tweenGroup = (int)i_Group;
        _Tween.eventReceiver = i_Window;
        _Tween.callWhenFinished = i_Call;
        _Tween.enabled = false;
    }

    /// <summary>
    /// The as cast yields null when the path loads no GameObject, and GetComponent on that null
    /// throws NullReferenceException. The path must therefore be registered before this runs.
    /// </summary>
    static T Load<T>(string i_Path) where T : Component
    {
        return (Resources.Load(i_Path) as GameObject).GetComponent<T>();
    }

    /// <summary>
    /// Each path adds one entry even when its load yields null, so the array length always equals
    /// the number of paths and a failed path leaves a null entry.
    /// </summary>
    static GameObject[] Prefabs(params string[] i_Paths)
    {
        List<GameObject> _Prefabs = new List<GameObject>();
        foreach (string _Path in i_Paths)
        {
            _Prefabs.Add(Resources.Load(_Path) as GameObject);
        }
        return _Prefabs.ToArray();
    }

    /// <summary>
    /// All application managers are components on the single ApplicationManager root. The UI Root
    /// child gets Windows and Popups children and is handed to WindowsManager.
    /// </summary>
    static void BuildApplicationLauncher()
    {
        GameObject _Root = Obj("ApplicationManager", null);
        _Root.AddComponent<SaveGameManager>();
        _Root.AddComponent<LocalizationManager>();
        _Root.AddComponent<ResourcesManager>();
        _Root.AddComponent<ProgressionManager>();

        EquipmentManager _Equipment = _Root.AddComponent<EquipmentManager>();
        // Each array is indexed by tier 0 to 3, and tier 0 costs nothing. For example, the wand at
        // index 2 costs 300 and has value 5. Princess tiers all cost 0 and have value 0.
        _Equipment.mPriceAccessory = new int[] { 0, 50, 200, 400 };
        _Equipment.mPriceWand = new int[] { 0, 150, 300, 600 };
        _Equipment.mPricePrincess = new int[] { 0, 0, 0, 0 };
        _Equipment.mValueAccessory = new int[] { 1, 2, 3, 4 };
        _Equipment.mValueWand = new int[] { 3, 4, 5, 6 };
        _Equipment.mValuePrincess = new int[] { 0, 0, 0, 0 };

        _Root.AddComponent<LevelInfoManager>().m_LevelInfo = Levels();

        GameObject _UIRoot = Obj("UI Root", _Root.transform);
        Obj("Windows", _UIRoot.transform);
        Obj("Popups", _UIRoot.transform);
        _Root.AddComponent<WindowsManager>().m_UIRoot = _UIRoot;

        _Root.AddComponent<FabricManager>();
        _Root.AddComponent<FlurryManager>();
        _Root.AddComponent<ShaderManager>();
        _Root.AddComponent<PoolManager>();
        _Root.AddComponent<ApplicationManager>();

        Obj("InitNavigation", null).AddComponent<InitNavigation>();
    }

    /// <summary>
    /// Segments are a params list, so a level can carry any number of them, including none.
    /// </summary>
    static LevelInfoManager.LevelInfo Level(int i_MazeSize, int i_Room, int i_SidePath, bool i_Master, int i_GoldMin, int i_GoldMax, LevelInfoManager.Reward i_Reward, params LevelInfoManager.Segment[] i_Segments)
    {
        LevelInfoManager.LevelInfo _Level = new LevelInfoManager.LevelInfo();
        _Level.m_MazeSize = i_MazeSize;
        _Level.m_Room = i_Room;
        _Level.m_SidePath = i_SidePath;
        _Level.m_MasterEnchanting = i_Master;
        _Level.m_GoldMin = i_GoldMin;
        _Level.m_GoldMax = i_GoldMax;
        _Level.m_Reward = i_Reward;
        _Level.m_Segment = i_Segments;
        return _Level;
    }

    static LevelInfoManager.Segment Segment(int i_Crystal, int i_Tree, int i_Lenght, float i_Time, int i_Repeat, int i_RepeatAdd)
    {
        LevelInfoManager.Segment _Segment = new LevelInfoManager.Segment();
        _Segment.m_CrystalUse = i_Crystal;
        _Segment.m_EnchantingTree = i_Tree;
        _Segment.m_SequenceLenght = i_Lenght;
        _Segment.m_SequenceTime = i_Time;
        _Segment.m_SequenceRepeat = i_Repeat;
        _Segment.m_SequenceRepeatAdd = i_RepeatAdd;
        return _Segment;
    }

    static LevelInfoManager.Reward Reward(ProgressionManager.ProgressionSaveInfo.Accessory i_Accessory, ProgressionManager.ProgressionSaveInfo.Wand i_Wand, ProgressionManager.ProgressionSaveInfo.Title i_Title, int i_Gold)
    {
        LevelInfoManager.Reward _Reward = new LevelInfoManager.Reward();
        _Reward.m_Accessory = i_Accessory;
        _Reward.m_Wand = i_Wand;
        _Reward.m_Title = i_Title;
        _Reward.m_Gold = i_Gold;
        return _Reward;
    }

    /// <summary>
    /// Three levels. Index 0 is a maze of size 7 with 6 rooms and 2 side paths and gold 5 to 40. It
    /// rewards Accessory_2, the Apprentice title and 50 gold, and has two segments. Only index 2
    /// sets master enchanting.
    /// </summary>
    static LevelInfoManager.LevelInfo[] Levels()
    {
        return new LevelInfoManager.LevelInfo[]
        {
            Level(7, 6, 2, false, 5, 40,
                Reward(ProgressionManager.ProgressionSaveInfo.Accessory.Accessory_2, ProgressionManager.ProgressionSaveInfo.Wand.None, ProgressionManager.ProgressionSaveInfo.Title.Apprentice, 50),
                Segment(1, 1, 2, 0.8f, 1, 1), Segment(3, 1, 3, 0.7f, 1, 1)),
            Level(8, 9, 3, false, 10, 50,
                Reward(ProgressionManager.ProgressionSaveInfo.Accessory.None, ProgressionManager.ProgressionSaveInfo.Wand.Wand_2, ProgressionManager.ProgressionSaveInfo.Title.Enchantress, 100),
                Segment(2, 1, 3, 0.6f, 2, 1), Segment(2, 2, 3, 0.6f, 2, 1), Segment(3, 1, 4, 0.5f, 2, 1)),
            Level(6, 4, 1, true, 15, 60,
                Reward(ProgressionManager.ProgressionSaveInfo.Accessory.Accessory_3, ProgressionManager.ProgressionSaveInfo.Wand.Wand_3, ProgressionManager.ProgressionSaveInfo.Title.Queen, 200),
                Segment(3, 1, 3, 0.6f, 2, 1))
        };
    }

    static void BuildGameplay()
    {
        GameObject _CameraObj = Obj("GameCamera", null);
        _CameraObj.tag = "MainCamera";
        // LookRotation(11, -20, 11) points the camera downward and diagonally toward +x and +z.
        // The MainCamera tag lets Camera.main find it.
        _CameraObj.transform.rotation = Quaternion.LookRotation(new Vector3(11f, -20f, 11f));
        Camera _Camera = _CameraObj.AddComponent<Camera>();
        CameraController _CameraController = _CameraObj.AddComponent<CameraController>();

        // GameplayManager and InputManager receive the same Camera component.
        Obj("GameplayManager", null).AddComponent<GameplayManager>().m_GameCamera = _Camera;
        Obj("InputManager", null).AddComponent<InputManager>().m_DetectionCamera = _Camera;

        LevelBuilder _Builder = Obj("LevelBuilder", null).AddComponent<LevelBuilder>();
        _Builder.mRoomSize = ROOM_SIZE;
        _Builder.oCamera = _CameraController;
        // Each LevelBuilder field gets a one-element array holding the room registered under the
        // shown openings. The field names and opening names differ, as Door1_Room_Up receives
        // Rooms/Down, following the room frame described in RegisterLevelPrefabs.
        _Builder.Door1_Room_Up = Prefabs("Rooms/Down");
        _Builder.Door1_Room_Down = Prefabs("Rooms/Up");
        _Builder.Door1_Room_Left = Prefabs("Rooms/Left");
        _Builder.Door1_Room_Right = Prefabs("Rooms/Right");
        _Builder.Door2_Room_Straith_LR = Prefabs("Rooms/LeftRight");
        _Builder.Door2_Room_Straith_UD = Prefabs("Rooms/UpDown");
        _Builder.Door2_Room_Corner_DL = Prefabs("Rooms/UpRight");
        _Builder.Door2_Room_Corner_DR = Prefabs("Rooms/LeftUp");
        _Builder.Door2_Room_Corner_UL = Prefabs("Rooms/RightDown");
        _Builder.Door2_Room_Corner_UR = Prefabs("Rooms/LeftDown");
        _Builder.Door3_Room_T = Prefabs("Rooms/LeftUpRight");
        _Builder.Door3_Room_D = Prefabs("Rooms/LeftRightDown");
        _Builder.Door3_Room_L = Prefabs("Rooms/LeftUpDown");
        _Builder.Door3_Room_R = Prefabs("Rooms/UpRightDown");
        _Builder.Door4_Room = Prefabs("Rooms/LeftUpRightDown");
        _Builder.oForestTile = Resources.Load("Scenery/ForestTile") as GameObject;
        _Builder.oEmptyTile = Resources.Load("Scenery/EmptyTile") as GameObject;

        FeedbackManager _Feedback = Obj("FeedbackManager", null).AddComponent<FeedbackManager>();
        _Feedback.oFeedback = Resources.Load("Feedback/Block") as GameObject;
        _Feedback.oFeedback_Pos = Resources.Load("Feedback/Positive") as GameObject;
        _Feedback.oFeedback_Neg = Resources.Load("Feedback/Negative") as GameObject;
        // All five death fields share the one Death prefab.
        _Feedback.oDeath_Ice = _Feedback.oDeath_Rock = _Feedback.oDeath_Storm = _Feedback.oDeath_Fire = _Feedback.oDeath_Default = Resources.Load("Feedback/Death") as GameObject;
        _Feedback.oVanishFx = Resources.Load("Feedback/Vanish") as GameObject;
        _Feedback.oChargeHitFx = Resources.Load("Feedback/ChargeHit") as GameObject;

        TutorialManager _Tutorial = Obj("TutorialManager", null).AddComponent<TutorialManager>();
        // These tutorial paths are registered in RegisterWindows. Load throws if a path yields no
        // GameObject.
        _Tutorial.m_EnchantingPanels = new TutorialPanel[] { Load<TutorialPanel>("Tutorial/Enchanting_1"), Load<TutorialPanel>("Tutorial/Enchanting_2") };
        _Tutorial.m_DoorPanels = new TutorialPanel[] { Load<TutorialPanel>("Tutorial/Door_1") };
        _Tutorial.m_ClearLevelPanels = new TutorialPanel[] { Load<TutorialPanel>("Tutorial/ClearLevel_1") };

        PoolManagerInfo _Pools = Obj("PoolManagerInfo", null).AddComponent<PoolManagerInfo>();
        // The pools hold three CoinLow and one persistent Key from the Collectable folder, using
        // paths registered in RegisterLevelPrefabs.
        _Pools.m_ObjectPoolInfo.Add(new PoolManagerInfo.PoolInfo { m_PrefabFolder = "Collectable", m_PrefabName = "CoinLow", m_Nb = 3 });
        _Pools.m_ObjectPoolInfo.Add(new PoolManagerInfo.PoolInfo { m_PrefabFolder = "Collectable", m_PrefabName = "Key", m_Nb = 1, m_Persistent = true });
    }
}
