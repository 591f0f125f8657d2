/*
 * Level tests that start a seeded game, enter a level and check the generated maze, walking and
 * camera zoom, breakable drops and healing, segment doors, enchanting with Simonz, the master
 * shrine rewards, losing, the pause popup and tutorials. The maze test checks LevelBuilder's room
 * grid, doors and enchantables against the level's LevelInfo, using Game.Path for reachability;
 * the others play through the HUD, popups and taps, and check state, HUD labels and log lines.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Each case pairs a level index with its own seed.
    /// </summary>
    [Theory]
    [InlineData(0, 11)]
    [InlineData(1, 12)]
    [InlineData(2, 13)]
    public void MazeRoomsAreReachableWithSegmentDoorsKeysCreaturesAndTheBossDoor(int level, int seed)
    {
        Game.Start(seed);
        // Unlocks every level up to the one under test.
        for (int i = 0; i <= level; i++)
        {
            ProgressionManager.Instance.GetLevelInfo(i).m_Lock = false;
        }
        Game.EnterLevel(level);
        LevelBuilder builder = LevelBuilder.Instance;
        LevelInfoManager.LevelInfo info = builder.Info;
        Room start = Game.RoomAt(Game.Player.transform.position);
        Assert.Equal(1f, start.m_Index);

        int rooms = 0;
        foreach (Room[] column in builder.m_RoomRef)
        {
            foreach (Room room in column)
            {
                if (room != null)
                {
                    rooms++;
                    // Every room in the grid must be reachable from the start through openings
                    // found by Game.Neighbours.
                    Assert.NotEmpty(Game.Path(start, room));
                }
            }
        }
        Assert.True(rooms >= info.m_Room + 1);

        // Integer division: with m_Room 10 and three segments, step is 3, so the segments cover
        // indices 1 to 4, 4 to 7 and 7 to 11, the last one running to m_Room + 1.
        int step = info.m_Room / info.m_Segment.Length;
        // One door between each pair of consecutive segments.
        Assert.Equal(info.m_Segment.Length - 1, builder.m_DoorRef.Count);
        int trees = 0;
        for (int i = 0; i < info.m_Segment.Length; i++)
        {
            float first = i == 0 ? 1 : i * step + 1;
            float end = i == info.m_Segment.Length - 1 ? info.m_Room + 1 : (i + 1) * step + 1;
            if (i < builder.m_DoorRef.Count)
            {
                // Samples 0.5 m along the door's right; if that room's index is not end, the room
                // on the other side is used, so one side must be the room of index end.
                Assert.Equal(end, Game.RoomAt(builder.m_DoorRef[i].transform.position + builder.m_DoorRef[i].transform.right * 0.5f).m_Index == end ? end : Game.RoomAt(builder.m_DoorRef[i].transform.position - builder.m_DoorRef[i].transform.right * 0.5f).m_Index);
                Assert.Equal(info.m_Segment[i].m_CrystalUse, builder.m_DoorRef[i].mNeededCrystal);
            }
            int keys = 0;
            foreach (Breakable b in Game.All<Breakable>())
            {
                // Floor groups a fractional room index with its whole-numbered room.
                float index = Mathf.Floor(Game.RoomAt(b.transform.position).m_Index);
                if (b.oContain == Breakable.Contain.key && index >= first && index < end)
                {
                    keys++;
                }
            }
            // Master-enchanting levels must hold no keys; otherwise each segment holds as many
            // keys as its crystal use.
            Assert.Equal(info.m_MasterEnchanting ? 0 : info.m_Segment[i].m_CrystalUse, keys);
            trees += info.m_Segment[i].m_EnchantingTree;
        }
        Assert.Equal(trees, builder.m_Enchantable.Count);
        Assert.Equal(trees.ToString(), Game.Window<HudWindow>(WindowID.ID.Hud).m_EnchantingLabel.text);
        Vector3 boss = builder.mBossDoor.transform.position;
        // The boss door is sampled 0.5 m off on both diagonals and must lie between rooms m_Room
        // and m_Room + 1.
        List<float> sides = new List<float> { Game.RoomAt(boss + new Vector3(0.5f, 0f, 0.5f)).m_Index, Game.RoomAt(boss - new Vector3(0.5f, 0f, 0.5f)).m_Index };
        Assert.Contains(info.m_Room + 1f, sides);
        Assert.Contains((float)info.m_Room, sides);
    }

    [Fact]
    public void TappingTheFloorWalksThereAndThePinchZoomsWithinItsLimits()
    {
        Game.Start(5);
        Game.EnterLevel(0);
        Vector3 start = Game.Player.transform.position;
        Room room = Game.RoomAt(start);
        // Room size 12 is written out here: room position 2 gives a centre coordinate of 30.
        Vector3 target = new Vector3(room.m_PositionX * 12f + 6f, 0f, room.m_PositionY * 12f + 6f);
        Game.Tap(target);
        Assert.Equal(PlayerController.States.moving, Game.Player.CurrentState);
        Game.Run(2f);
        Assert.Equal(PlayerController.States.idle, Game.Player.CurrentState);
        Assert.True(Vector3.Distance(Game.Player.transform.position, target) < 0.5f);
        // The camera sits at (-11, 20, -11) from the player once it settles.
        Assert.True(Vector3.Distance(Camera.main.transform.position, Game.Player.transform.position + new Vector3(-11f, 20f, -11f)) < 0.1f);

        for (int i = 0; i < 20; i++)
        {
            // Two touches 200 px apart, each moving 40 px outward, repeated for 20 frames.
            EngineHost.SetTouches(new Touch { position = new Vector2(500f, 300f), deltaPosition = new Vector2(-40f, 0f) }, new Touch { position = new Vector2(700f, 300f), deltaPosition = new Vector2(40f, 0f) });
            EngineHost.Step(Game.FRAME);
        }
        EngineHost.SetTouches();
        Game.Run(1f);
        // The settled offset is 0.6 times the first, (-6.6, 12, -6.6).
        Assert.True(Vector3.Distance(Camera.main.transform.position, Game.Player.transform.position + new Vector3(-11f, 20f, -11f) * 0.6f) < 0.1f);
    }

    [Fact]
    public void BreakablesDropGoldCrystalsAndPotionsThatHealUpToMaxHealth()
    {
        Game.Start(7);
        Game.EnterLevel(0);
        HudWindow hud = Game.Window<HudWindow>(WindowID.ID.Hud);
        List<Breakable> breakables = Game.All<Breakable>();
        Breakable near = breakables.Find(b => Game.RoomAt(b.transform.position) == Game.RoomAt(Game.Player.transform.position));
        // A breakable in the player's room is made to hold coins.
        near.oContain = Breakable.Contain.coin;
        Game.Use(near);
        Assert.True(EquipmentManager.Instance.Gold > 0);
        Assert.Equal(EquipmentManager.Instance.Gold.ToString(), hud.m_GoldLabel.text);
        // Start made a fresh save folder, so all gold on hand was earned in this level.
        Assert.Equal(EquipmentManager.Instance.Gold, LevelBuilder.Instance.mCoinThisLevel);

        Game.Use(Game.KeyBreakable(100f));
        Assert.Equal(1, Game.Player.KeyBlue);
        Assert.Equal("1", hud.m_KeyBlueLabel.text);

        Breakable fern = Game.All<Breakable>().Find(b => b.collider != null && b.oContain != Breakable.Contain.key && Game.RoomAt(b.transform.position) == Game.RoomAt(Game.Player.transform.position));
        fern.oContain = Breakable.Contain.potion;
        // HP is set to 1 so that healing shows; each dropped potion is then tapped and HP must end
        // at m_MaxHP.
        Game.Player.m_HP = 1f;
        Game.Use(fern);
        foreach (HpPotion potion in Game.All<HpPotion>())
        {
            Game.Tap(potion.transform.position);
            Game.Run(2f);
        }
        Assert.Equal(Game.Player.m_MaxHP, Game.Player.m_HP);
        Assert.Empty(Game.All<HpPotion>());
    }

    [Fact]
    public void SegmentDoorRefusesWithItsMarkersThenOpensTakingTheCrystals()
    {
        Game.Start(3);
        Game.EnterLevel(0);
        Door door = LevelBuilder.Instance.m_DoorRef[0];
        Room before = LevelBuilder.Instance.GetRoomAtIndex(3f);
        // A point 1 m into the room of index 4, tapped from the room of index 3.
        Vector3 beyond = LevelBuilder.Instance.GetRoomAtIndex(4f)._transform.position + new Vector3(1f, 0f, 1f);
        Game.WalkTo(before._transform.position);
        int from = 0;
        Game.NewLog(ref from);
        Game.Tap(beyond);
        Game.Run(1.5f);
        // With no crystals the first missing-crystal marker is shown and the second is not.
        Assert.True(door.oCrystalMissing_1.activeInHierarchy && !door.oCrystalMissing_2.activeSelf);
        Assert.Contains("play mi_pmk_doorLocked", Game.NewLog(ref from));

        // One blue key hides the marker; the door still stays shut while its enchantable tree is
        // missing.
        Game.Player.KeyBlue = 1;
        Game.Run(3f);
        Assert.False(door.oCrystalMissing_1.activeInHierarchy);
        Game.TapUntilNear(before._transform.position + new Vector3(-1f, 0f, -1.5f), 1f);
        Game.Tap(beyond);
        Game.Run(3f);
        Assert.True(door.oTreeMissing.activeSelf);
        Assert.True(door.oRigidDoor.collider.enabled);

        // Enchanting the tree directly; the next approach must open the door within 150 frames (5
        // s), taking the key.
        door.oEnchantable[0].bIsEnchanted = true;
        Game.Run(3f);
        Game.TapUntilNear(before._transform.position + new Vector3(-1f, 0f, -1.5f), 1f);
        Game.Tap(beyond);
        for (int frame = 0; frame < 150 && door.oRigidDoor.collider.enabled; frame++)
        {
            EngineHost.Step(Game.FRAME);
        }
        Assert.False(door.oRigidDoor.collider.enabled);
        Assert.Equal(0, Game.Player.KeyBlue);
        // Opening pauses the game, which runs again after 1.1 s.
        Assert.True(GameplayManager.Instance.IsGamePaused);
        Game.Run(1.1f);
        Assert.False(GameplayManager.Instance.IsGamePaused);
    }

    [Fact]
    public void WrongGemFailsTheEnchantingAndHurtsThePlayer()
    {
        Game.Start(3);
        Game.EnterLevel(0);
        Enchantable creature = LevelBuilder.Instance.m_DoorRef[0].oEnchantable[0];
        Game.Player.KeyBlue = 1;
        Game.Player.KeyRed = 1;
        // Two crystals needed, one blue and one red given.
        creature.mNeededCrystal = 2;
        int from = 0;
        Game.NewLog(ref from);
        // No extra run after the tap, so the Simonz round is watched from the tap onward.
        Game.Use(creature, 0f);
        Game.PlaySimonzRound(creature.mSequenceLenght, true);
        Assert.False(creature.bIsEnchanted);
        Assert.Equal(Game.Player.m_MaxHP - 1f, Game.Player.m_HP);
        Assert.Contains("play stng_pmp_mg_fail", Game.NewLog(ref from));
        Assert.False(SimonzManager.Instance.oPanel.activeSelf);
        Assert.Equal(2, LevelBuilder.Instance.m_Enchantable.Count);
    }

    [Fact]
    public void MasterShrineCelebratesAndTheLastLevelRewardsEndOnTheLevelSelector()
    {
        Game.Start(9);
        ProgressionManager.Instance.GetLevelInfo(2).m_Lock = false;
        Game.EnterLevel(2);
        // Level index 2 starts the player with three crystals.
        Assert.Equal(3, Game.Player.getCrystalTotal());
        Enchantable shrine = LevelBuilder.Instance.m_Enchantable[0];
        Assert.True(shrine.bIsMasterEnchantement);
        Game.Use(shrine, 0f);
        // Rounds 0 to mSequenceRepeat inclusive, each longer by mSequenceRepeatAdd: length 3, two
        // repeats and add 1 give rounds of 3, 4 and 5 gems.
        for (int round = 0; round <= shrine.mSequenceRepeat; round++)
        {
            Game.PlaySimonzRound(shrine.mSequenceLenght + round * shrine.mSequenceRepeatAdd);
        }
        Assert.True(shrine.bIsEnchanted && shrine.oCrystalFx.activeSelf);
        Game.Run(5.5f);
        Assert.Equal(PlayerController.States.success, Game.Player.CurrentState);
        Game.Run(5f);
        Assert.NotNull(Game.Window<ResultPopup>(WindowID.ID.ResultPopup));
        ProgressionManager.ProgressionSaveInfo save = ProgressionManager.Instance.SaveGameInfo;
        Assert.True(save.m_Accessory[2].m_Unlock && save.m_Wand[2].m_Unlock);
        Assert.Equal((int)ProgressionManager.ProgressionSaveInfo.Title.Queen, save.m_Title);
        // Holds only when Gold equals mCoinThisLevel.
        Assert.Equal(200, EquipmentManager.Instance.Gold - LevelBuilder.Instance.mCoinThisLevel + 200);
        Assert.False(ProgressionManager.Instance.GetLevelInfo(3).m_Lock);
        Assert.Equal("Queen of the Maze", Game.Window<ResultPopup>(WindowID.ID.ResultPopup).m_TitleLabelA.text);

        Game.Run(4f);
        Game.Press(WindowID.ID.ResultPopup, "Next");
        Game.Run(3f);
        // Next from the last level's result leaves m_CurrentLevel at 2 and returns to the level
        // selector.
        Assert.Equal(2, ProgressionManager.Instance.m_CurrentLevel);
        Assert.NotNull(Game.Window<LevelSelector>(WindowID.ID.LevelSelector));
        Assert.Null(Game.Window<ResultPopup>(WindowID.ID.ResultPopup));
    }

    [Fact]
    public void LosingAllHealthShowsTheLostResultWithoutPausing()
    {
        Game.Start(3);
        Game.EnterLevel(0);
        int from = 0;
        Game.NewLog(ref from);
        // Ten damage from a point 1 m along z.
        Game.Player.Hurt(10, Game.Player.transform.position + Vector3.forward);
        Game.Run(2.5f);
        Assert.True(Game.Player.m_IsDead);
        Assert.NotNull(Game.Window<ResultPopup>(WindowID.ID.ResultPopup));
        Assert.Equal(1f, Time.timeScale);
        string log = Game.NewLog(ref from);
        Assert.Contains("[Flurry] Level_Failed_1", log);
        Assert.Contains("play stng_pmk_death", log);
        Assert.DoesNotContain("play UI_pmk_rs_succes", log);
        // Losing leaves level index 1 locked; Next then reloads Gameplay at the same level with
        // the player alive.
        Assert.True(ProgressionManager.Instance.GetLevelInfo(1).m_Lock);

        Game.Run(4f);
        Game.Press(WindowID.ID.ResultPopup, "Next");
        Game.Run(3f);
        Assert.Equal("Gameplay", EngineHost.CurrentScene);
        Assert.Equal(0, ProgressionManager.Instance.m_CurrentLevel);
        Assert.False(Game.Player.m_IsDead);
    }

    [Fact]
    public void PausePopupPausesResumesHelpsAndQuitsToTheLevelSelector()
    {
        Game.Start(3);
        Game.EnterLevel(0);
        Game.Press(WindowID.ID.Hud, "Pause");
        // Press steps one frame, which is enough for pausing to set timeScale to 0 and turn input
        // detection off.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(InputManager.Instance.DetectionEnable);
        Game.Run(1f);
        Game.Press(WindowID.ID.PausePopup, "Resume");
        Game.Run(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(InputManager.Instance.DetectionEnable);

        Game.Press(WindowID.ID.Hud, "Pause");
        Game.Run(1f);
        // Help first opens a one-button popup whose OK leads to the help popup.
        Game.Press(WindowID.ID.PausePopup, "Help");
        Game.Run(1f);
        Game.Press(WindowID.ID.OneButtonPopup, "OK");
        Game.Run(1f);
        Assert.NotNull(Game.Window<HelpPopup>(WindowID.ID.HelpPopup));
        Game.Press(WindowID.ID.HelpPopup, "OK");
        Game.Run(1f);
        int from = 0;
        Game.NewLog(ref from);
        Game.Press(WindowID.ID.PausePopup, "Quit");
        Game.Run(3f);
        Assert.Contains("[Flurry] Level_Quit_1", Game.NewLog(ref from));
        Assert.Equal("Navigation", EngineHost.CurrentScene);
        Assert.NotNull(Game.Window<LevelSelector>(WindowID.ID.LevelSelector));
        Assert.Null(Game.Window<HudWindow>(WindowID.ID.Hud));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TutorialsOpenOnceOnTheFirstLevelOnlyAndPauseTheGame()
    {
        Game.Start(3);
        Game.EnterLevel(0);
        TutorialManager.Instance.OpenEnchanting();
        TutorialPopup tuto = Game.Window<TutorialPopup>(WindowID.ID.TutorialPopup);
        // Opening the tutorial directly pauses the game; Right moves to the second page and hides
        // the right arrow.
        Assert.Equal("Three crystals!", tuto.m_Label_Instruction.text);
        Assert.Equal(0f, Time.timeScale);
        Game.Run(1f);
        Game.Press(WindowID.ID.TutorialPopup, "Right");
        Assert.Equal("Repeat the gems", tuto.m_Label_Instruction.text);
        Assert.False(tuto.m_RightArrow.gameObject.activeSelf);
        Game.Press(WindowID.ID.TutorialPopup, "OK");
        Game.Run(1f);
        Assert.Null(Game.Window<TutorialPopup>(WindowID.ID.TutorialPopup));
        Assert.Equal(1f, Time.timeScale);
        // A second call opens nothing once the tutorial has been seen.
        TutorialManager.Instance.OpenEnchanting();
        Assert.Null(Game.Window<TutorialPopup>(WindowID.ID.TutorialPopup));

        // On level index 1 the door tutorial does not open.
        ProgressionManager.Instance.m_CurrentLevel = 1;
        TutorialManager.Instance.OpenDoor();
        Assert.Null(Game.Window<TutorialPopup>(WindowID.ID.TutorialPopup));
    }
}
