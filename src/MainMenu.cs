/*
 * The Play and Equipment buttons record the next screen and fade the menu out; when the fade-out
 * completes, the menu pops itself and pushes that screen. Options opens a popup over the menu
 * without fading it.
 */
using UnityEngine;

public class MainMenu : Window
{
    /// <summary>
    /// Stays None until Play or Equipment sets it.
    /// </summary>
    private WindowID.ID oNextScreen = WindowID.ID.None;

    public void OnClick_Play()
    {
        oNextScreen = WindowID.ID.LevelSelector;
        m_SM.SetState(WindowState.STATE_FADEOUT);
    }

    public void OnClick_Equipment()
    {
        oNextScreen = WindowID.ID.EquipScreen;
        m_SM.SetState(WindowState.STATE_FADEOUT);
    }

    public void OnClick_Options()
    {
        Singleton<WindowsManager>.Instance.PushWindow(WindowID.ID.OptionPopup, 0, null, "Popups", GetDisplayIndex());
    }

    public void OnFadeOutComplete()
    {
        PopSelf();
        Singleton<WindowsManager>.Instance.PushWindow(oNextScreen, 0, null, "Windows", GetDisplayIndex());
    }

    public void OnFadeInComplete()
    {
        m_SM.SetState(WindowState.STATE_IDLE);
    }
}
