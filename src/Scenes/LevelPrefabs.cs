/*
 * Registers a build delegate with EngineHost for each level prefab path; these path strings are
 * the same ones BuildGameplay, FeedbackManager setup and the pool list later load. Each Build
 * method creates a fresh object tree with Obj, adds colliders with Box, clip-bearing Animation
 * components with Anim and inactive children with Hidden or Hiddens, then fills the script's
 * public fields with those children before returning the root. Fifteen room variants come from one
 * room builder keyed by an opening string. Creatures, breakables, coins and doors are
 * parameterised variants of shared builders. All of them use the layer constants and ROOM_SIZE of
 * SceneContent.
 */
using UnityEngine;

/// <summary>
/// The prefabs a level is built from: rooms by their openings, the player, its butterfly,
/// breakables, collectables, creatures, doors, scenery and feedback.
/// </summary>
public static partial class SceneContent
{
    /// <summary>
    /// Edge length of a square room in world units. The floor, the walls, the door boxes and
    /// LevelBuilder.mRoomSize all use it, so with 12 each wall's outer face sits at ±6.
    /// </summary>
    public const float ROOM_SIZE = 12f;

    /// <summary>
    /// Each path is mapped to a delegate, so nothing is built here. An object tree is created only
    /// when a delegate is invoked, and every invocation builds a new one.
    /// </summary>
    static void RegisterLevelPrefabs()
    {
        // Openings in LevelBuilder's room frame: Left is +z, Up is +x, Right is -z, Down is -x.
        foreach (string _Name in new string[] { "Down", "Up", "Left", "Right", "LeftRight", "UpDown", "UpRight", "LeftUp", "RightDown", "LeftDown", "LeftUpRight", "LeftRightDown", "LeftUpDown", "UpRightDown", "LeftUpRightDown" })
        {
            // The name is copied into a variable declared inside the loop body, so each delegate
            // captures its own opening string.
            string _Openings = _Name;
            EngineHost.RegisterPrefab("Rooms/" + _Name, delegate { return BuildRoom(_Openings); });
        }
        EngineHost.RegisterPrefab("Scenery/ForestTile", delegate { return Obj("ForestTile", null); });
        EngineHost.RegisterPrefab("Scenery/EmptyTile", delegate { return Obj("EmptyTile", null); });
        // Registers Scenery_1 to Scenery_3. _Name is declared inside the body, so each delegate
        // keeps the name of its own pass rather than reading the shared counter.
        for (int i = 1; i <= 3; i++)
        {
            string _Name = "Scenery_" + i;
            EngineHost.RegisterPrefab("Interactive/Scenery/" + _Name, delegate { return Obj(_Name, null); });
        }

        EngineHost.RegisterPrefab("Interactive/Player/PlayerCharacter", BuildPlayer);
        EngineHost.RegisterPrefab("UI/DamageMeter", BuildDamageMeter);
        EngineHost.RegisterPrefab("Character/Butterfly", BuildButterfly);

        // The chest is the only breakable of chest type, which makes BuildBreakable give it a
        // hidden Gold child. The six ferns objFern1 to objFern6 all share the enchanted-flowers
        // clip.
        EngineHost.RegisterPrefab("Interactive/Breakable/objChest", delegate { return BuildBreakable("objChest", InteractiveObject.Type.chest, "Chest_Open"); });
        for (int i = 1; i <= 6; i++)
        {
            string _Name = "objFern" + i;
            EngineHost.RegisterPrefab("Interactive/Breakable/" + _Name, delegate { return BuildBreakable(_Name, InteractiveObject.Type.breakable, "objFlowers_Enchanted"); });
        }

        EngineHost.RegisterPrefab("Collectable/CoinLow", delegate { return BuildCoin("CoinLow"); });
        EngineHost.RegisterPrefab("Collectable/CoinMedium", delegate { return BuildCoin("CoinMedium"); });
        EngineHost.RegisterPrefab("Collectable/CoinHigh", delegate { return BuildCoin("CoinHigh"); });
        EngineHost.RegisterPrefab("Collectable/Key", BuildKey);
        EngineHost.RegisterPrefab("Collectable/HpPotion", BuildPotion);

        for (int i = 1; i <= 3; i++)
        {
            // The counter i is shared by every pass and ends at 4, so _Index copies it. Without
            // the copy each delegate would read 4, building "Enchantable4" with no pegasus. With
            // it, pass 3 keeps 3, so only Enchantable3 gets i_Pegasus true.
            int _Index = i;
            EngineHost.RegisterPrefab("Enchantable/Enchantable" + i, delegate { return BuildEnchantable("Enchantable" + _Index, _Index == 3, false); });
        }
        // Both boss variants are master enchantables and neither is a pegasus.
        EngineHost.RegisterPrefab("Enchantable/EnchantableBoss_1", delegate { return BuildEnchantable("EnchantableBoss_1", false, true); });
        EngineHost.RegisterPrefab("Enchantable/EnchantableBoss_2", delegate { return BuildEnchantable("EnchantableBoss_2", false, true); });

        // The boss door is built with no solid collider on its RigidDoor (see BuildDoor).
        EngineHost.RegisterPrefab("donjonBlock/Door/DoorBlockFairies", delegate { return BuildDoor("DoorBlockFairies", false); });
        EngineHost.RegisterPrefab("donjonBlock/Door/DoorBoss", delegate { return BuildDoor("DoorBoss", true); });

        // Six feedback prefabs such as Feedback/Block and Feedback/Death. _FeedbackName gives each
        // delegate its own kind.
        foreach (string _Name in new string[] { "Block", "Positive", "Negative", "Death", "Vanish", "ChargeHit" })
        {
            string _FeedbackName = _Name;
            EngineHost.RegisterPrefab("Feedback/" + _Name, delegate { return BuildFeedback(_FeedbackName); });
        }
    }

    /// <summary>
    /// Builds a room that gets a wall on each side whose name does not appear in i_Openings.
    /// Matching is by substring, so "LeftUpDown" leaves Left, Up and Down open and builds only
    /// WallRight. RoomInfo receives the floor, a center marker and two lists of spawn points.
    /// </summary>
    static GameObject BuildRoom(string i_Openings)
    {
        GameObject _Room = Obj("Room_" + i_Openings, null);
        RoomInfo _Info = _Room.AddComponent<RoomInfo>();
        float _Half = ROOM_SIZE / 2f;

        // The floor box is centered at y -0.5 with height 1, so its top surface is at y 0, where
        // the spawn points sit.
        _Info.oGround = Obj("Floor", _Room.transform);
        _Info.oGround.layer = LAYER_FLOOR;
        Box(_Info.oGround, new Vector3(0f, -0.5f, 0f), new Vector3(ROOM_SIZE, 1f, ROOM_SIZE));
        _Info.oCenterTile = Obj("CenterTile", _Room.transform).transform;
        // The label gets an empty TextMesh; nothing here sets its text.
        Obj("Label", _Room.transform).AddComponent<TextMesh>();

        string[] _Sides = { "Left", "Up", "Right", "Down" };
        // Each wall center is 0.25 inside the edge, so a 0.5-thick wall spans 5.5 to 6 on its
        // axis. With ROOM_SIZE 12 the Left wall is centered at z 5.75. The order must match
        // _Sides: Left, Up, Right, Down.
        Vector3[] _Centers = { new Vector3(0f, 1f, _Half - 0.25f), new Vector3(_Half - 0.25f, 1f, 0f), new Vector3(0f, 1f, 0.25f - _Half), new Vector3(0.25f - _Half, 1f, 0f) };
        for (int i = 0; i < 4; i++)
        {
            if (!i_Openings.Contains(_Sides[i]))
            {
                GameObject _Wall = Obj("Wall" + _Sides[i], _Room.transform);
                _Wall.layer = LAYER_WALL;
                // Even indices (Left, Right) are long in x and thin in z. Odd indices (Up, Down)
                // are long in z and thin in x. All walls are 2 high, centered at y 1.
                Box(_Wall, _Centers[i], i % 2 == 0 ? new Vector3(ROOM_SIZE, 2f, 0.5f) : new Vector3(0.5f, 2f, ROOM_SIZE));
            }
        }

        // A 4 by 4 grid gives 16 random spawn points, all within ±4 of the center and inside the
        // walls' inner faces at ±5.5.
        foreach (float x in new float[] { -4f, -1.5f, 1.5f, 4f })
        {
            foreach (float z in new float[] { -4f, -1.5f, 1.5f, 4f })
            {
                _Info.oRandomPosList.Add(Obj("Spawn", _Room.transform, x, 0f, z).transform);
            }
        }
        // Four tree points sit at the corners (±5, ±5), just inside the walls.
        foreach (float x in new float[] { -5f, 5f })
        {
            foreach (float z in new float[] { -5f, 5f })
            {
                _Info.oRandomTreePosList.Add(Obj("TreeSpawn", _Room.transform, x, 0f, z).transform);
            }
        }
        return _Room;
    }

    /// <summary>
    /// The player gets a solid box spanning y 0.1 to 1.9, a Rigidbody, and a PlayerController. The
    /// controller's marker, camera-target and effect fields all point at children of the player
    /// root.
    /// </summary>
    static GameObject BuildPlayer()
    {
        GameObject _Player = Obj("PlayerCharacter", null);
        _Player.layer = LAYER_PLAYER;
        Box(_Player, new Vector3(0f, 1f, 0f), new Vector3(1.2f, 1.8f, 1.2f));
        _Player.AddComponent<Rigidbody>();
        PlayerController _Controller = _Player.AddComponent<PlayerController>();
        Transform _Root = _Player.transform;

        _Controller.m_EndCamSequence = Obj("EndCamSequence", _Root, 0f, 1.5f, 3f);
        _Controller.m_EndCamSequenceTarget = Obj("EndCamSequenceTarget", _Root, 0f, 1f, 0f);
        // Offsets are local to the player root, so these targets move with the player.
        _Controller.m_ButterflyTarget = Obj("ButterflyTarget", _Root, 0.8f, 1.8f, -0.5f);
        _Controller.m_FloorMarker = Obj("FloorMarker", _Root);
        Anim(_Controller.m_FloorMarker, "fxFloorMarker");
        _Controller.m_FloorInteract = Obj("FloorInteract", _Root);
        Anim(_Controller.m_FloorInteract, "fxInteractiveMarkerAction", "fxInteractiveMarkerAttack");
        GameObject _Slash = Obj("SlashFx", _Root);
        _Controller.m_SlashFx = Anim(_Slash, "fxSlash");
        Obj("Billboard", _Slash.transform).AddComponent<FaceCamera>();
        // Wand1 to Wand4 and Princess1 to Princess4 all start inactive. The four WandMagic
        // animations pair with them by index 0 to 3.
        _Controller.m_WandGameObj = Hiddens("Wand", _Root, 4);
        _Controller.m_PrincessGameObj = Hiddens("Princess", _Root, 4);
        _Controller.m_WandAnimationObj = new Animation[4];
        for (int i = 0; i < 4; i++)
        {
            _Controller.m_WandAnimationObj[i] = Anim(Hidden("WandMagic" + (i + 1), _Root), "fxPrincessMagicIN", "fxPrincessMagicOUT");
        }
        // Loads the path registered with BuildDamageMeter in RegisterLevelPrefabs. The controller
        // keeps the loaded object rather than a meter built under the player.
        _Controller.mDamageBarRef = Resources.Load("UI/DamageMeter") as GameObject;

        GameObject _Model = Obj("Model", _Root);
        Animator _Animator = _Model.AddComponent<Animator>();
        // Each state is added with a float, and some also name another state. MagicPick, GetHit
        // and StopCharge name Idle, and Magic1_LOOP names Magic5.
        _Animator.AddState("Base Layer.Idle", 2f);
        _Animator.AddState("Base Layer.Run", 0.8f);
        _Animator.AddState("Base Layer.RunRight", 0.8f);
        _Animator.AddState("Base Layer.MagicPick", 0.8f, "Base Layer.Idle");
        _Animator.AddState("Base Layer.Magic1_LOOP", 0.6f, "Base Layer.Magic5");
        _Animator.AddState("Base Layer.Magic5", 1f);
        _Animator.AddState("Base Layer.GetHit", 0.6f, "Base Layer.Idle");
        _Animator.AddState("Base Layer.StopCharge", 1f, "Base Layer.Idle");
        _Animator.AddState("Base Layer.Victory", 2f);
        // MecanimControl is given the same Animator that received these states.
        _Model.AddComponent<MecanimControl>().m_Anim = _Animator;
        return _Player;
    }

    static GameObject BuildDamageMeter()
    {
        DamageMeter _Meter = Obj("DamageMeter", null).AddComponent<DamageMeter>();
        _Meter.oSlider = _Meter.gameObject.AddComponent<UISlider>();
        return _Meter.gameObject;
    }

    static GameObject BuildButterfly()
    {
        Butterfly _Butterfly = Obj("Butterfly", null).AddComponent<Butterfly>();
        // Type1 to Type4 and Fx1 to Fx4 are indexed 0 to 3 and all parented under the Rotate
        // transform, so turning it turns them together. Each effect has a camera-facing billboard
        // child.
        _Butterfly.m_RotateTransform = Obj("Rotate", _Butterfly.transform).transform;
        _Butterfly.mButterflyType = new Transform[4];
        _Butterfly.mButterflyFx = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            _Butterfly.mButterflyType[i] = Obj("Type" + (i + 1), _Butterfly.m_RotateTransform).transform;
            _Butterfly.mButterflyFx[i] = Obj("Fx" + (i + 1), _Butterfly.m_RotateTransform).transform;
            Obj("Billboard", _Butterfly.mButterflyFx[i]).AddComponent<FaceCamera>();
        }
        return _Butterfly.gameObject;
    }

    /// <summary>
    /// A breakable has a 1-unit box resting on the floor, an interaction range of 2 and a single
    /// clip. Only chest-type objects get the hidden Gold child, so oGold stays unset on ferns.
    /// </summary>
    static GameObject BuildBreakable(string i_Name, InteractiveObject.Type i_Type, string i_Clip)
    {
        GameObject _Obj = Obj(i_Name, null);
        _Obj.layer = LAYER_INTERACTIVE;
        Box(_Obj, new Vector3(0f, 0.5f, 0f), Vector3.one);
        Breakable _Breakable = _Obj.AddComponent<Breakable>();
        _Breakable.m_Type = i_Type;
        _Breakable.m_InteractRange = 2f;
        _Breakable.oAnim = Anim(_Obj, i_Clip);
        _Breakable.oActiveFx = Hidden("ActiveFx", _Obj.transform);
        if (i_Type == InteractiveObject.Type.chest)
        {
            _Breakable.oGold = Hidden("Gold", _Obj.transform);
        }
        return _Obj;
    }

    /// <summary>
    /// Coins use a trigger box, so they report overlaps without blocking movement. The Amount label
    /// sits 1 unit above the coin on a camera-facing holder.
    /// </summary>
    static GameObject BuildCoin(string i_Name)
    {
        GameObject _Obj = Obj(i_Name, null);
        Box(_Obj, new Vector3(0f, 0.5f, 0f), Vector3.one, true);
        Coin _Coin = _Obj.AddComponent<Coin>();
        _Coin.mAnimCollect = Anim(_Obj, "Coin_Collect");
        GameObject _Holder = Obj("AmountHolder", _Obj.transform, 0f, 1f, 0f);
        _Holder.AddComponent<FaceCamera>();
        _Coin.m_Amount = Label(_Holder.transform, "Amount");
        return _Obj;
    }

    static GameObject BuildKey()
    {
        GameObject _Obj = Obj("Key", null);
        Box(_Obj, new Vector3(0f, 0.5f, 0f), Vector3.one, true);
        Key _Key = _Obj.AddComponent<Key>();
        _Key.oMeshFilter = _Obj.AddComponent<MeshFilter>();
        // Five crystal meshes in the fixed order Blue, Red, Yellow, Green, Purple. They are empty
        // Mesh objects told apart only by name, so an index into oMeshColor selects a color by
        // this order.
        _Key.oMeshColor = new Mesh[5];
        string[] _Colors = { "Blue", "Red", "Yellow", "Green", "Purple" };
        for (int i = 0; i < 5; i++)
        {
            _Key.oMeshColor[i] = new Mesh();
            _Key.oMeshColor[i].name = "Crystal" + _Colors[i];
        }
        _Key.mAnimCollect = Anim(_Obj, "Key_Collect");
        _Key.m_FxKeyCollect = Hidden("FxKeyCollect", _Obj.transform);
        return _Obj;
    }

    static GameObject BuildPotion()
    {
        GameObject _Obj = Obj("HpPotion", null);
        Box(_Obj, new Vector3(0f, 0.5f, 0f), Vector3.one, true);
        _Obj.AddComponent<HpPotion>();
        return _Obj;
    }

    /// <summary>
    /// Enchantables get a 1.5 by 2 by 1.5 solid box and an interaction range of 3. Their four state
    /// strings equal the four clip names added to _animation, so s_Enchanted names the clip
    /// "Enchanted".
    /// </summary>
    static GameObject BuildEnchantable(string i_Name, bool i_Pegasus, bool i_Master)
    {
        GameObject _Obj = Obj(i_Name, null);
        _Obj.layer = LAYER_INTERACTIVE;
        Box(_Obj, new Vector3(0f, 1f, 0f), new Vector3(1.5f, 2f, 1.5f));
        Enchantable _Enchantable = _Obj.AddComponent<Enchantable>();
        Transform _Root = _Obj.transform;
        _Enchantable.m_Type = InteractiveObject.Type.enchantable;
        _Enchantable.m_InteractRange = 3f;
        _Enchantable.bIsPegasus = i_Pegasus;
        _Enchantable.bIsMasterEnchantement = i_Master;
        _Enchantable.bAnimEnchanted = true;
        _Enchantable.s_Enchanted = "Enchanted";
        _Enchantable.s_Disenchanted = "Disenchanted";
        _Enchantable.s_processing = "Processing";
        _Enchantable.s_Failed = "Failed";
        _Enchantable._animation = Anim(_Obj, "Processing", "Enchanted", "Failed", "Disenchanted");
        _Enchantable._PolutionAnimation = Anim(Obj("Pollution", _Root), "fxObjectiveEnchantOUT");
        _Enchantable.oMissingFx = Hidden("MissingFx", _Root);
        // The crystal-missing icons hang on a billboard 2.5 above the root inside the inactive
        // MissingFx, so they stay hidden until MissingFx is activated.
        _Enchantable.oFaceCamera = Obj("Billboard", _Enchantable.oMissingFx.transform, 0f, 2.5f, 0f).AddComponent<FaceCamera>();
        GameObject[] _Missing = Hiddens("CrystalMissing_", _Enchantable.oFaceCamera.transform, 5);
        _Enchantable.oCrystalMissing_1 = _Missing[0];
        _Enchantable.oCrystalMissing_2 = _Missing[1];
        _Enchantable.oCrystalMissing_3 = _Missing[2];
        _Enchantable.oCrystalMissing_4 = _Missing[3];
        _Enchantable.oCrystalMissing_5 = _Missing[4];
        GameObject _Model = Obj("Model", _Root);
        _Enchantable.m_Animator = _Model.AddComponent<Animator>();
        _Enchantable.m_Mecanim = _Model.AddComponent<MecanimControl>();
        _Enchantable.m_Mecanim.m_Anim = _Enchantable.m_Animator;
        _Enchantable.oSkinMeshes = _Model.AddComponent<SkinnedMeshRenderer>();
        _Enchantable.oPegaseTexture = new Texture[] { new Texture2D(), new Texture2D(), new Texture2D(), new Texture2D() };
        _Enchantable.oRotateTransform = Obj("Rotate", _Root).transform;
        _Enchantable.oCrystalFx = Hidden("CrystalFx", _Root);
        _Enchantable.oProcess = Anim(Obj("Process", _Root), "fxEnchantProcessIN", "fxEnchantProcessOUT");
        _Enchantable.oUnleash = Anim(Obj("Unleash", _Root), "fxUnleash");
        _Enchantable.oShadows = Hidden("Shadows", _Root);
        // Petal1 to Petal6 sit under the Rotate transform, each with the close clip. They are then
        // spread into six separate fields in the same order.
        Animation[] _Petals = new Animation[6];
        for (int i = 0; i < 6; i++)
        {
            _Petals[i] = Anim(Obj("Petal" + (i + 1), _Enchantable.oRotateTransform), "animPetal_Close");
        }
        _Enchantable.oPetal_1 = _Petals[0];
        _Enchantable.oPetal_2 = _Petals[1];
        _Enchantable.oPetal_3 = _Petals[2];
        _Enchantable.oPetal_4 = _Petals[3];
        _Enchantable.oPetal_5 = _Petals[4];
        _Enchantable.oPetal_6 = _Petals[5];
        // Only the pegasus variant gets a Rigidbody.
        if (i_Pegasus)
        {
            _Obj.AddComponent<Rigidbody>();
        }
        // Master variants get three sets of four inactive princess objects, Princess1_1 through
        // Princess3_4. Other enchantables leave these fields unset.
        if (i_Master)
        {
            _Enchantable.m_Princess_1_GameObj = Hiddens("Princess1_", _Root, 4);
            _Enchantable.m_Princess_2_GameObj = Hiddens("Princess2_", _Root, 4);
            _Enchantable.m_Princess_3_GameObj = Hiddens("Princess3_", _Root, 4);
        }
        return _Obj;
    }

    /// <summary>
    /// The root's 2 by 2 by ROOM_SIZE trigger box spans a full room width for interaction. Only the
    /// regular door adds a solid wall-layer box on RigidDoor; the boss door's RigidDoor has none.
    /// </summary>
    static GameObject BuildDoor(string i_Name, bool i_Boss)
    {
        GameObject _Obj = Obj(i_Name, null);
        _Obj.layer = LAYER_INTERACTIVE;
        Box(_Obj, new Vector3(0f, 1f, 0f), new Vector3(2f, 2f, ROOM_SIZE), true);
        Door _Door = _Obj.AddComponent<Door>();
        _Door.m_Type = InteractiveObject.Type.door;
        _Door.m_InteractRange = 3f;
        _Door.oRigidDoor = Obj("RigidDoor", _Obj.transform);
        Anim(_Door.oRigidDoor, "Doors_Open", "Doors_OpenINV");
        if (!i_Boss)
        {
            _Door.oRigidDoor.layer = LAYER_WALL;
            Box(_Door.oRigidDoor, new Vector3(0f, 1f, 0f), new Vector3(0.5f, 2f, ROOM_SIZE));
        }
        _Door.oKeyFx = Hidden("KeyFx", _Obj.transform);
        _Door.oFaceCamera = Obj("Billboard", _Door.oKeyFx.transform, 0f, 2.5f, 0f).AddComponent<FaceCamera>();
        // m_KeyScript and oFaceCamera refer to the same FaceCamera component.
        _Door.m_KeyScript = _Door.oFaceCamera;
        _Door.oTreeMissing = Hidden("TreeMissing", _Door.oFaceCamera.transform);
        GameObject[] _Missing = Hiddens("CrystalMissing_", _Door.oFaceCamera.transform, 5);
        _Door.oCrystalMissing_1 = _Missing[0];
        _Door.oCrystalMissing_2 = _Missing[1];
        _Door.oCrystalMissing_3 = _Missing[2];
        _Door.oCrystalMissing_4 = _Missing[3];
        _Door.oCrystalMissing_5 = _Missing[4];
        return _Obj;
    }

    /// <summary>
    /// Each feedback object is named "Feedback" plus its kind, e.g. FeedbackDeath, and has a Text
    /// label child for the script.
    /// </summary>
    static GameObject BuildFeedback(string i_Name)
    {
        Feedback _Feedback = Obj("Feedback" + i_Name, null).AddComponent<Feedback>();
        _Feedback.m_Label = Label(_Feedback.transform, "Text");
        return _Feedback.gameObject;
    }
}
