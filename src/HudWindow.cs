/*
 * The HUD labels are filled once in Start, from LevelBuilder's player and EquipmentManager's gold.
 * After that, other code calls the public setters to refresh single labels as values change. Only
 * the low-health alert is recomputed every frame, in Update.
 */
using UnityEngine;

/// <summary>
/// In-level display: gold, the five crystal keys, creatures left to enchant, the low-health alert
/// and the pause button.
/// </summary>
public class HudWindow : Window
{
    public UILabel m_GoldLabel;
    public UILabel m_KeyBlueLabel;
    public UILabel m_KeyRedLabel;
    public UILabel m_KeyYellowLabel;
    public UILabel m_KeyGreenLabel;
    public UILabel m_KeyPurpleLabel;
    public UILabel m_EnchantingLabel;
    public GameObject oAlert;
    public Animation oCollectCoin;

    /// <summary>
    /// Once StopAlert sets this flag, the alert stays hidden for the life of this window; nothing
    /// here clears it.
    /// </summary>
    private bool bAlertStopped;

    protected override void Start()
    {
        base.Start();

        SetGold();
        // Start dereferences the player directly, so LevelBuilder must already hold one when the
        // HUD starts; Update, by contrast, tolerates a null player.
        PlayerController _Player = Singleton<LevelBuilder>.Instance.oPlayer;
        SetKeyBlue(_Player.KeyBlue);
        SetKeyRed(_Player.KeyRed);
        SetKeyYellow(_Player.KeyYellow);
        SetKeyGreen(_Player.KeyGreen);
        SetKeyPurple(_Player.KeyPurple);
        SetEnchanting();
    }

    protected override void Update()
    {
        base.Update();

        PlayerController _Player = Singleton<LevelBuilder>.Instance.oPlayer;
        // The alert shows at 1 HP or less: at HP 1 it shows, at HP 2 it hides, and with no player
        // it stays hidden.
        oAlert.SetActive(!bAlertStopped && _Player != null && _Player.m_HP <= 1);
    }

    public void SetGold()
    {
        m_GoldLabel.text = Singleton<EquipmentManager>.Instance.Gold.ToString();
    }

    public void SetKeyBlue(int i_Count) { m_KeyBlueLabel.text = i_Count.ToString(); }
    public void SetKeyRed(int i_Count) { m_KeyRedLabel.text = i_Count.ToString(); }
    public void SetKeyYellow(int i_Count) { m_KeyYellowLabel.text = i_Count.ToString(); }
    public void SetKeyGreen(int i_Count) { m_KeyGreenLabel.text = i_Count.ToString(); }
    public void SetKeyPurple(int i_Count) { m_KeyPurpleLabel.text = i_Count.ToString(); }

    public void SetEnchanting()
    {
        // Shows how many entries LevelBuilder's m_Enchantable list currently holds.
        m_EnchantingLabel.text = Singleton<LevelBuilder>.Instance.m_Enchantable.Count.ToString();
    }

    public void StopAlert()
    {
        bAlertStopped = true;
        oAlert.SetActive(false);
    }

    public void OnClick_Pause()
    {
        // The pause popup goes on the Popups layer at this window's display index.
        Singleton<WindowsManager>.Instance.PushWindow(WindowID.ID.PausePopup, 0, null, "Popups", GetDisplayIndex());
    }

    public void OnFadeOutComplete()
    {
        Singleton<WindowsManager>.Instance.RemoveWindow(m_WindowID, GetDisplayIndex());
    }
}
