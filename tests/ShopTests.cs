/*
 * Tests the accessory tab of the equipment screen: arrows, stat markers, the locked and too-dear
 * refusals, buying by Accept or on leaving, and how equipped items set player stats. Every shop
 * test begins with OpenShop, so each one runs with a chosen amount of gold and accessory 1
 * unlocked. Item 1 costs 50 according to its Accept label; items 2 and 3 stay locked. Prices and
 * results are checked through EquipmentManager and the save data in ProgressionManager.
 */
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Gold is set after Start so it overrides the loaded value. The one-second run lets the main
    /// menu hand over to the equipment screen before its Accessory tab is pressed.
    /// </summary>
    static EquipmentWindow OpenShop(int gold)
    {
        Game.Start();
        EquipmentManager.Instance.Gold = gold;
        ProgressionManager.Instance.SaveGameInfo.m_Accessory[1].m_Unlock = true;
        Game.Press(WindowID.ID.MainMenu, "Equipment");
        Game.Run(1f);
        Game.Press(WindowID.ID.EquipScreen, "Accessory");
        return Game.Window<EquipmentWindow>(WindowID.ID.EquipScreen);
    }

    [Fact]
    public void ArrowsHideAtBothEndsAndStatMarkersCompareWithTheEquippedItem()
    {
        EquipmentWindow shop = OpenShop(0);
        // On the first item the previous arrow is hidden.
        Assert.False(shop.oPrevEquip.gameObject.activeSelf);
        Game.Press(WindowID.ID.EquipScreen, "NextItem");
        Game.Press(WindowID.ID.EquipScreen, "NextItem");
        // Item 2 shows two cast stars, and its cast marker reads "+" against the equipped item 0.
        Assert.True(shop.oCastStar_2.activeSelf && !shop.oCastStar_3.activeSelf);
        Assert.True(shop.m_StatModif_Cast_2.activeSelf);
        Assert.Equal("+", shop.m_LabelStat_Cast_2.text);
        Game.Press(WindowID.ID.EquipScreen, "NextItem");
        // Item 3 is the last and locked, so the next arrow hides, Accept reads "Locked" and is
        // disabled.
        Assert.False(shop.oNextEquip.gameObject.activeSelf);
        Assert.True(shop.oPrevEquip.gameObject.activeSelf);
        Assert.Equal("Locked", shop.oAcceptLabel.text);
        Assert.False(shop.oAcceptBtn.isEnabled);
    }

    [Fact]
    public void LockedAndTooDearItemsAreRefusedThroughTheOneButtonPopup()
    {
        OpenShop(20);
        Game.Press(WindowID.ID.EquipScreen, "NextItem");
        Game.Press(WindowID.ID.EquipScreen, "NextItem");
        // Back on a locked item opens the one-button popup instead of leaving; the runs around OK
        // let that popup open and close.
        Game.Press(WindowID.ID.EquipScreen, "Back");
        Assert.Equal("This item is still locked.\nFinish more levels to unlock it.", Game.Window<OneButtonPopup>(WindowID.ID.OneButtonPopup).m_MessageLabel.text);
        Game.Run(1f);
        Game.Press(WindowID.ID.OneButtonPopup, "OK");
        Game.Run(1f);

        // Item 1 is unlocked but its price of 50 exceeds the 20 gold, so Play is refused: no gold
        // is spent, the screen stays open and accessory 0 stays equipped.
        Game.Press(WindowID.ID.EquipScreen, "PrevItem");
        Game.Press(WindowID.ID.EquipScreen, "Play");
        Assert.Equal("You don't have enough gold.", Game.Window<OneButtonPopup>(WindowID.ID.OneButtonPopup).m_MessageLabel.text);
        Assert.Equal(20, EquipmentManager.Instance.Gold);
        Assert.NotNull(Game.Window<EquipmentWindow>(WindowID.ID.EquipScreen));
        Assert.Equal(0, EquipmentManager.Instance.m_Equip_Accessory);
    }

    [Fact]
    public void BuyingWithAcceptTakesTheGoldEquipsAndSaves()
    {
        OpenShop(80);
        int from = 0;
        // The same from is passed by reference to both calls, so the later check looks only at log
        // lines written after this point.
        Game.NewLog(ref from);
        Game.Press(WindowID.ID.EquipScreen, "NextItem");
        Assert.Equal("50", Game.Window<EquipmentWindow>(WindowID.ID.EquipScreen).oAcceptLabel.text);
        Game.Press(WindowID.ID.EquipScreen, "Accept");
        // Accept on item 1 charges 80 - 50 = 30, equips it and sets the purchase flag in the save
        // data.
        Assert.Equal(30, EquipmentManager.Instance.Gold);
        Assert.Equal(1, EquipmentManager.Instance.m_Equip_Accessory);
        Assert.True(ProgressionManager.Instance.SaveGameInfo.m_Accessory[1].m_Purchase);
        Assert.Contains("[Flurry] Purchase_Accessory_2", Game.NewLog(ref from));

        // Leaving on item 0 equips it again without any new charge.
        Game.Press(WindowID.ID.EquipScreen, "PrevItem");
        Game.Press(WindowID.ID.EquipScreen, "Back");
        Game.Run(1f);
        Assert.Equal(30, EquipmentManager.Instance.Gold);
        Assert.Equal(0, EquipmentManager.Instance.m_Equip_Accessory);
        Assert.NotNull(Game.Window<MainMenu>(WindowID.ID.MainMenu));

        // A restart must reload the 30 gold and the purchase flag.
        Game.Start(1, true);
        Assert.Equal(30, EquipmentManager.Instance.Gold);
        Assert.True(ProgressionManager.Instance.SaveGameInfo.m_Accessory[1].m_Purchase);
    }

    [Fact]
    public void LeavingWithAnUnpaidItemAsksAndBuysOnConfirm()
    {
        OpenShop(60);
        Game.Press(WindowID.ID.EquipScreen, "NextItem");
        // Play on the unpaid item 1 asks through the two-button popup; confirming charges 60 - 50
        // = 10, equips it and moves on to the level selector.
        Game.Press(WindowID.ID.EquipScreen, "Play");
        Assert.Equal("Buy", Game.Window<TwoButtonPopup>(WindowID.ID.TwoButtonPopup).m_ButtonLabel_1.text);
        Game.Run(1f);
        Game.Press(WindowID.ID.TwoButtonPopup, "Button1");
        Game.Run(2f);
        Assert.Equal(10, EquipmentManager.Instance.Gold);
        Assert.Equal(1, EquipmentManager.Instance.m_Equip_Accessory);
        Assert.NotNull(Game.Window<LevelSelector>(WindowID.ID.LevelSelector));
        Assert.Null(Game.Window<EquipmentWindow>(WindowID.ID.EquipScreen));
    }

    [Fact]
    public void EquippedWandAndAccessorySetThePlayersHealthAndAttack()
    {
        Game.Start();
        // DoEquip bypasses the shop and its gold, and it is called before EnterLevel so the level
        // starts with these stats.
        EquipmentManager.Instance.DoEquip(EquipmentManager.equipmentType.Wand, 2);
        EquipmentManager.Instance.DoEquip(EquipmentManager.equipmentType.Accessory, 3);
        Game.EnterLevel(0);
        Assert.Equal(5f, Game.Player.m_MaxHP);
        Assert.Equal(5f, Game.Player.m_HP);
        Assert.Equal(4, Game.Player.m_AttackPower);
    }
}
