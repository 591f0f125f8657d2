/*
 * Runs the options popup. It toggles music and sound-effect muting through the sound manager's
 * per-type mute flags and swaps the icons to match. It can open the help popup on top, and OK or
 * Credits fade it out. InitSliderValue runs in Awake so the icons reflect mute state set
 * elsewhere. After the fade-out the popup pops itself and pushes oNextScreen if one was chosen.
 */
using UnityEngine;

public class OptionPopup : Window
{
    public UISprite oMusicSprite;
    public UISprite oSFXSprite;


    WindowID.ID oNextScreen = WindowID.ID.None;


    protected override void Awake()
    {
        base.Awake();

        // Syncing at Awake shows the correct icons from the first frame.
        InitSliderValue();
    }

    public void OnClick_OK()
    {
        m_SM.SetState(StateMachine.State.FadeOut);
    }

    public void OnClick_Help()
    {

        Debug.Log("OnClick_Option()");
        // Help is pushed on the "Popups" layer over this popup, which stays open underneath.
        Singleton<WindowsManager>.Instance.PushWindow(WindowID.ID.HelpPopup, 0, null, "Popups", GetDisplayIndex());
    }

    public void OnClick_Credits()
    {
        m_SM.SetState(StateMachine.State.FadeOut);

        // Setting the screen after starting the fade is fine, because it is only read in
        // OnFadeOutComplete.
        oNextScreen = WindowID.ID.Credits;
    }

    public void OnSFXChange()
    {
        // Only the sfx flag is checked, but sfx and sfx_in are always set together here, so they
        // stay in step.
        if (Singleton<FabricManager>.Instance.m_TypeMute[(int)FabricManager.SoundType.sfx] == true)
        {
            Singleton<FabricManager>.Instance.MuteByType(FabricManager.SoundType.sfx, false);
            Singleton<FabricManager>.Instance.MuteByType(FabricManager.SoundType.sfx_in, false);
            oSFXSprite.spriteName = "icoSound_ON";
        }
        else
        {
            Singleton<FabricManager>.Instance.MuteByType(FabricManager.SoundType.sfx, true);
            Singleton<FabricManager>.Instance.MuteByType(FabricManager.SoundType.sfx_in, true);
            oSFXSprite.spriteName = "icoSound_OFF";
        }
    }

    public void OnMusicChange()
    {
        // Each press flips the music mute flag and shows the icon for the new state.
        if (Singleton<FabricManager>.Instance.m_TypeMute[(int)FabricManager.SoundType.music] == true)
        {
            Singleton<FabricManager>.Instance.MuteByType(FabricManager.SoundType.music, false);
            oMusicSprite.spriteName = "icoMusic_ON";
        }
        else
        {
            Singleton<FabricManager>.Instance.MuteByType(FabricManager.SoundType.music, true);
            oMusicSprite.spriteName = "icoMusic_OFF";
        }
    }

    void InitSliderValue()
    {
        if (Singleton<FabricManager>.Instance.m_TypeMute[(int)FabricManager.SoundType.music] == true)
        {
            oMusicSprite.spriteName = "icoMusic_OFF";
        }
        else
        {
            oMusicSprite.spriteName = "icoMusic_ON";
        }

        if (Singleton<FabricManager>.Instance.m_TypeMute[(int)FabricManager.SoundType.sfx] == true)
        {
            oSFXSprite.spriteName = "icoSound_OFF";
        }
        else
        {
            oSFXSprite.spriteName = "icoSound_ON";
        }
    }

    public void OnFadeInComplete()
    {
        m_SM.SetState(StateMachine.State.Update);
    }

    public void OnFadeOutComplete()
    {
        // The popup is removed before the next screen is pushed on the same display.
        PopSelf();

        if (oNextScreen != WindowID.ID.None)
        {
            Singleton<WindowsManager>.Instance.PushWindow(oNextScreen, 0, null, "Windows", GetDisplayIndex());
        }
        else
        {
            Debug.Log("OptionPopup : oNextScreen is null");
        }
    }
}
