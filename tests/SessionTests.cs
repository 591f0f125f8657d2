/*
 * Plays one save from a fresh start through both segments of level 0, the level result and an
 * accessory purchase, then quits and starts again. Expected counts come from the level's own
 * LevelInfo, so the test follows whatever layout LevelBuilder produced. The gold read just before
 * Accept is the baseline for the checks both before and after the restart.
 */
using UnityEngine;
using Xunit;

public class SessionTests
{
    /// <summary>
    /// Menu, first level: crystals, creatures, the segment door and the boss door, the result, a
    /// purchase in the shop, quit; the next start shows the saved gold and item.
    /// </summary>
    [Fact]
    public void FirstLevelToShopAndBack()
    {
        Game.Start(3);
        Game.EnterLevel(0);
        LevelInfoManager.LevelInfo info = LevelBuilder.Instance.Info;
        Door door = LevelBuilder.Instance.m_DoorRef[0];
        // The door room is looked up by index m_Room / m_Segment.Length + 1; for example, 6 with
        // two segments gives 6 / 2 + 1 = 4.
        Room doorRoom = LevelBuilder.Instance.GetRoomAtIndex(info.m_Room / info.m_Segment.Length + 1);

        for (int segment = 0; segment < 2; segment++)
        {
            // The first segment stops at the door room's index; 100f is a bound past it, so the
            // second pass takes what KeyBreakable still returns.
            float end = segment == 0 ? doorRoom.m_Index : 100f;
            Breakable key;
            // The loop runs until KeyBreakable returns null, so the crystal total afterwards must
            // equal the segment's m_CrystalUse.
            while ((key = Game.KeyBreakable(end)) != null)
            {
                Game.Use(key);
            }
            Assert.Equal(info.m_Segment[segment].m_CrystalUse, Game.Player.getCrystalTotal());

            Enchantable creature = segment == 0 ? door.oEnchantable[0] : LevelBuilder.Instance.m_Enchantable[0];
            Game.Use(creature, 0f);
            Game.CloseTutorials();
            // The loop is inclusive, so it plays m_SequenceRepeat + 1 rounds, each longer by
            // m_SequenceRepeatAdd: length 3, add 1 and repeat 2 give rounds of 3, 4 and 5.
            for (int round = 0; round <= info.m_Segment[segment].m_SequenceRepeat; round++)
            {
                Game.PlaySimonzRound(info.m_Segment[segment].m_SequenceLenght + round * info.m_Segment[segment].m_SequenceRepeatAdd);
            }
            Assert.True(creature.bIsEnchanted);
            Game.CloseTutorials();

            if (segment == 0)
            {
                Game.WalkTo(doorRoom._transform.position);
                // Reaching the door room after the first creature is enchanted must leave the
                // door's collider off and the blue key count at zero.
                Assert.False(door.oRigidDoor.collider.enabled);
                Assert.Equal(0, Game.Player.KeyBlue);
                Game.Run(1.5f);
            }
        }

        Game.Run(8f);
        Game.CloseTutorials();
        // The target is 5 units along the boss door's rotated x axis, with the sign flipped when
        // bReverseDoor is set, so the walk always ends on the far side.
        Game.WalkTo(LevelBuilder.Instance.mBossDoor.transform.position + LevelBuilder.Instance.mBossDoor.transform.rotation * new Vector3(LevelBuilder.Instance.mBossDoor.bReverseDoor ? -5f : 5f, 0f, 0f));
        Game.Run(1f);
        ResultPopup result = Game.Window<ResultPopup>(WindowID.ID.ResultPopup);
        Assert.NotNull(result);
        Assert.True(ProgressionManager.Instance.SaveGameInfo.m_Accessory[1].m_Unlock);
        Assert.False(ProgressionManager.Instance.GetLevelInfo(1).m_Lock);

        Game.Run(4f);
        Game.Press(WindowID.ID.ResultPopup, "Equip");
        Game.Run(3f);
        Assert.Equal("Navigation", EngineHost.CurrentScene);
        Game.Press(WindowID.ID.EquipScreen, "Accessory");
        Game.Press(WindowID.ID.EquipScreen, "NextItem");
        int gold = EquipmentManager.Instance.Gold;
        Game.Press(WindowID.ID.EquipScreen, "Accept");
        Assert.Equal(gold - 50, EquipmentManager.Instance.Gold);
        EngineHost.Quit();

        // After Quit, a new start must read back the charged gold, accessory 1 equipped and level
        // 1 still unlocked.
        Game.Start(4, true);
        Assert.Equal(gold - 50, EquipmentManager.Instance.Gold);
        Assert.Equal(1, EquipmentManager.Instance.m_Equip_Accessory);
        Assert.False(ProgressionManager.Instance.GetLevelInfo(1).m_Lock);
    }
}
