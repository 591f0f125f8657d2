/*
 * Drives the menu flow through the Game helper. Each test calls Game.Start, presses named buttons
 * on windows looked up by WindowID, and advances time with Game.Run so window transitions finish
 * before asserting which windows, scenes and labels exist. A null result from Game.Window means
 * that window is closed.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void LaunchFadesTheBackgroundInOnTheMainMenuInNavigation()
    {
        Game.Start();
        // Launch ends in the Navigation scene with both the background and the main menu already
        // open.
        Assert.Equal("Navigation", EngineHost.CurrentScene);
        Assert.NotNull(Game.Window<BackgroundWindow>(WindowID.ID.MainBackground));
        Assert.NotNull(Game.Window<MainMenu>(WindowID.ID.MainMenu));
        Assert.Equal("Play", Game.Button(WindowID.ID.MainMenu, "Play").GetComponentInChildren<UILabel>().text);
    }

    [Fact]
    public void MainMenuButtonsSwitchScreens()
    {
        Game.Start();
        Game.Press(WindowID.ID.MainMenu, "Play");
        // One second of run time lets the menu close and the next screen open; the assertions
        // after it would fail without this step.
        Game.Run(1f);
        Assert.Null(Game.Window<MainMenu>(WindowID.ID.MainMenu));
        Assert.NotNull(Game.Window<LevelSelector>(WindowID.ID.LevelSelector));

        // Back from the level selector brings the main menu back, so the Equipment button below
        // can be found on it.
        Game.Press(WindowID.ID.LevelSelector, "Back");
        Game.Run(1f);
        Game.Press(WindowID.ID.MainMenu, "Equipment");
        Game.Run(1f);
        Assert.NotNull(Game.Window<EquipmentWindow>(WindowID.ID.EquipScreen));
        Assert.Null(Game.Window<MainMenu>(WindowID.ID.MainMenu));
    }

    [Fact]
    public void OptionPopupTogglesMuteOpensHelpAndCredits()
    {
        Game.Start();
        Game.Press(WindowID.ID.MainMenu, "Options");
        Game.Run(1f);
        // Options opens as a popup over the main menu, so unlike Play it leaves the menu in place.
        Assert.NotNull(Game.Window<MainMenu>(WindowID.ID.MainMenu));

        // One press on Music sets the mute flag for the music type and swaps the button sprite to
        // its OFF icon.
        Game.Press(WindowID.ID.OptionPopup, "Music");
        Assert.True(FabricManager.Instance.m_TypeMute[(int)FabricManager.SoundType.music]);
        Assert.Equal("icoMusic_OFF", Game.Button(WindowID.ID.OptionPopup, "Music").GetComponent<UISprite>().spriteName);
        Game.Press(WindowID.ID.OptionPopup, "Sound");
        // A second press on Sound undoes the first, so the sfx_in flag ends unmuted and the icon
        // reads ON.
        Game.Press(WindowID.ID.OptionPopup, "Sound");
        Assert.False(FabricManager.Instance.m_TypeMute[(int)FabricManager.SoundType.sfx_in]);
        Assert.Equal("icoSound_ON", Game.Button(WindowID.ID.OptionPopup, "Sound").GetComponent<UISprite>().spriteName);

        Game.Press(WindowID.ID.OptionPopup, "Help");
        Game.Run(1f);
        Assert.NotNull(Game.Window<HelpPopup>(WindowID.ID.HelpPopup));
        // Help stacks on top of the option popup, which stays open under it.
        Assert.NotNull(Game.Window<OptionPopup>(WindowID.ID.OptionPopup));
        Game.Press(WindowID.ID.HelpPopup, "OK");
        Game.Run(1f);
        Assert.Null(Game.Window<HelpPopup>(WindowID.ID.HelpPopup));

        Game.Press(WindowID.ID.OptionPopup, "Credits");
        Game.Run(1f);
        // Credits, unlike Help, replaces the option popup.
        Assert.Null(Game.Window<OptionPopup>(WindowID.ID.OptionPopup));
        Window credits = Game.Window<CreditsWindow>(WindowID.ID.Credits);
        Transform text = credits.transform.Find("Panel").Find("Text");
        float y = text.localPosition.y;
        // After two seconds the credits text has moved up from its starting y.
        Game.Run(2f);
        Assert.True(text.localPosition.y > y);
        Game.Run(20f);
        // After 22 seconds in all, the text still sits less than 200 units above its start.
        Assert.True(text.localPosition.y < y + 200f);

        Game.Press(WindowID.ID.Credits, "Back");
        Game.Run(1f);
        Assert.Null(Game.Window<CreditsWindow>(WindowID.ID.Credits));
        // Leaving the credits must show exactly one main menu, so no duplicate menu is created on
        // the way back.
        Assert.Single(Game.All<MainMenu>());
    }

    [Fact]
    public void HelpPopupPagesArrowsAndSlide()
    {
        Game.Start();
        Game.Press(WindowID.ID.MainMenu, "Options");
        Game.Press(WindowID.ID.OptionPopup, "Help");
        Game.Run(1f);
        HelpPopup help = Game.Window<HelpPopup>(WindowID.ID.HelpPopup);
        // The holder has three tutorial pages and opens on the first one, so the left arrow starts
        // hidden.
        Assert.Equal(3, help.m_TutoHolder.transform.childCount);
        Assert.Equal("1 / 3", help.m_Label_Pages.text);
        Assert.Equal("Move", help.m_Label_Instruction.text);
        Assert.False(help.m_LeftArrow.gameObject.activeSelf);

        Game.Press(WindowID.ID.HelpPopup, "Right");
        // Two presses on Right reach the last page, where the right arrow hides and the left one
        // shows.
        Game.Press(WindowID.ID.HelpPopup, "Right");
        Assert.Equal("3 / 3", help.m_Label_Pages.text);
        Assert.False(help.m_RightArrow.gameObject.activeSelf);
        Assert.True(help.m_LeftArrow.gameObject.activeSelf);
        // The page slide is animated, so two seconds run before the holder's x position is
        // checked.
        Game.Run(2f);
        Assert.Equal(-2400f, help.m_TutoHolder.transform.localPosition.x);
    }

    [Fact]
    public void LevelSelectorRefusesLockedLevelsAndPlaysUnlockedOnes()
    {
        Game.Start();
        Game.Press(WindowID.ID.MainMenu, "Play");
        Game.Run(1f);
        // Level2 starts locked, so its button is disabled and a press on it leaves the game in
        // Navigation.
        Assert.False(Game.Button(WindowID.ID.LevelSelector, "Level2").isEnabled);
        Game.Press(WindowID.ID.LevelSelector, "Level2");
        Game.Run(1f);
        Assert.Equal("Navigation", EngineHost.CurrentScene);

        Game.Press(WindowID.ID.LevelSelector, "Level1");
        Game.Run(1f);
        Assert.Equal("Gameplay", EngineHost.CurrentScene);
        // The Level1 button loads level index 0 into the Gameplay scene, with a player and a HUD.
        Assert.Equal(0, ProgressionManager.Instance.m_CurrentLevel);
        Assert.NotNull(LevelBuilder.Instance.oPlayer);
        Assert.NotNull(Game.Window<HudWindow>(WindowID.ID.Hud));
    }

    [Fact]
    public void RestartLevelPlaysTheCurrentLevel()
    {
        Game.Start();
        // Level 1 is unlocked and made current by hand, so pushing RestartLevel on its own must
        // start that level.
        ProgressionManager.Instance.GetLevelInfo(1).m_Lock = false;
        ProgressionManager.Instance.m_CurrentLevel = 1;
        WindowsManager.Instance.PushWindow(WindowID.ID.RestartLevel, 0, null, "Windows");
        Game.Run(1f);
        Assert.Equal("Gameplay", EngineHost.CurrentScene);
        // The builder holds the same LevelInfo object stored at index 1, not a copy.
        Assert.Same(LevelInfoManager.Instance.m_LevelInfo[1], LevelBuilder.Instance.Info);
        Assert.Null(Game.Window<RestartLevel>(WindowID.ID.RestartLevel));
    }

    [Fact]
    public void ButtonPopupsRunTheChosenCallbackAfterTheirFadeOut()
    {
        Game.Start();
        int calls = 0;
        uint id = WindowsManager.Instance.PushWindow(WindowID.ID.TwoButtonPopup, 0, null, "Popups");
        TwoButtonPopup two = WindowsManager.Instance.GetWindow(id) as TwoButtonPopup;
        two.SetInfoPopup("Title", "Message", "Yes", "No");
        two.callback_1 = delegate { calls += 1; };
        two.callback_2 = delegate { calls += 10; };
        Game.Run(1f);
        Game.Press(WindowID.ID.TwoButtonPopup, "Button2");
        // The callback has not run yet at the press; it runs only once the popup has faded out.
        Assert.Equal(0, calls);
        Game.Run(1f);
        // Button2 runs callback_2, which adds 10, and callback_1 never runs.
        Assert.Equal(10, calls);
        Assert.Null(Game.Window<TwoButtonPopup>(WindowID.ID.TwoButtonPopup));

        id = WindowsManager.Instance.PushWindow(WindowID.ID.OneButtonPopup, 0, null, "Popups");
        OneButtonPopup one = WindowsManager.Instance.GetWindow(id) as OneButtonPopup;
        one.SetInfoPopup("Title", "Message", "OK");
        one.callbackEnd = delegate { calls += 100; };
        // SetInfoPopup fills the message label at once, before any frame runs.
        Assert.Equal("Message", one.m_MessageLabel.text);
        Game.Run(1f);
        Game.Press(WindowID.ID.OneButtonPopup, "OK");
        Game.Run(1f);
        // The earlier 10 plus 100 from callbackEnd gives 110.
        Assert.Equal(110, calls);
        Assert.Null(Game.Window<OneButtonPopup>(WindowID.ID.OneButtonPopup));
    }
}
