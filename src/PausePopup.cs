/*
 * Pause menu shown during gameplay. On Awake it syncs the mute icons, drops sound-effect volume to
 * zero and puts a low-pass filter on the music. Resume and Quit both clear the filter and start
 * the fade-out. When the fade-out completes, the popup removes itself, brings the HUD forward and
 * restores sound-effect volume. Quit also logs analytics and sends gameplay to the level selector.
 * Help opens a one-button confirmation whose end callback pushes the help popup.
 */
using UnityEngine;

public class PausePopup : Window
{
    public UISprite oMusicSprite;
    public UISprite oSFXSprite;

    // Use this for initialization

    protected override void Awake()
    {
        base.Awake();

        InitSliderValue();

        // This lowers volume, not the mute flag, and OnFadeOutComplete sets it back to 1.0. The
        // mute toggles below work on separate flags, so a player's mute choice is left as it was.
        Singleton<FabricManager>.Instance.AjustVolumeByType(FabricManager.SoundType.sfx, 0.0f, false);
        
        Singleton<FabricManager>.Instance.EnableMusicLowPassFilter(true);
    }

    public void OnClick_Resume()
    {
        // The filter is cleared before the fade starts, so the music is back to normal as the
        // pause closes.
        Singleton<FabricManager>.Instance.EnableMusicLowPassFilter(false);
        m_SM.SetState(StateMachine.State.FadeOut);
    }

    public void OnClick_Quit()
    {
        DoQuit();
    }

    void DoQuit()
    {
        // The event name is a prefix plus the one-based level: level index 0 logs the prefix
        // followed by "1".
        Singleton<FlurryManager>.Instance.LogEvent(Singleton<FlurryManager>.Instance.s_LEVEL_QUIT + (Singleton<ProgressionManager>.Instance.m_CurrentLevel + 1).ToString());

        Singleton<FabricManager>.Instance.EnableMusicLowPassFilter(false);
        m_SM.SetState(StateMachine.State.FadeOut);

		// Gameplay is told to leave for the level selector while this popup is still fading out.
		Singleton<GameplayManager>.Instance.OutroScreen(WindowID.ID.LevelSelector);
        Singleton<FabricManager>.Instance.StopSoundType(FabricManager.SoundType.sfx);
    }

    void DoNotQuit()
    {
        // Moves this pause popup back in front of the other windows on its display.
        Singleton<WindowsManager>.Instance.PushToFront(WindowID.ID.PausePopup, GetDisplayIndex());
    }

    public void OnClick_Help()
    {
        // PushWindow returns an ID, and the ID is then used to fetch the new window instance so it
        // can be configured.
        uint ID = Singleton<WindowsManager>.Instance.PushWindow(WindowID.ID.OneButtonPopup, 0, null, "Popups", GetDisplayIndex());
        OneButtonPopup _OneButtonPopup = Singleton<WindowsManager>.Instance.GetWindow(ID, GetDisplayIndex()) as OneButtonPopup;

        _OneButtonPopup.SetInfoPopup("HELP", "voulez-vous vraiment allez vers l'aide? Sinon ben t screwd tas juste 1 bouton", "Help");

         // DoHelp runs from the confirmation's OnFadeOutComplete, just before that popup removes
         // itself.
         _OneButtonPopup.callbackEnd = DoHelp;
    }

    void DoHelp()
    {
        Debug.Log("DoHelp");
        Singleton<WindowsManager>.Instance.PushWindow(WindowID.ID.HelpPopup, 0, null, "Popups", GetDisplayIndex());
    }

    public void OnFadeInComplete()
    {
        m_SM.SetState(StateMachine.State.Update);
    }

    public void OnFadeOutComplete()
    {
        Singleton<WindowsManager>.Instance.RemoveWindow(WindowID.ID.PausePopup, GetDisplayIndex());
        // The HUD comes back in front once the pause popup is gone.
        Singleton<WindowsManager>.Instance.PushToFront(WindowID.ID.Hud, GetDisplayIndex());
        Singleton<FabricManager>.Instance.AjustVolumeByType(FabricManager.SoundType.sfx, 1.0f, false);
    }

    public void OnSFXChange()
    {
        // Only the sfx flag is read; sfx and sfx_in are muted or unmuted together so they stay
        // matched.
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
        // Icons show the current mute state as the popup opens.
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
}
