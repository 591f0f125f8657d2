/*
 * Checks localization, audio and resource loading. Language tests start the game under a chosen
 * LANG value, the audio test reads the event log through Game.NewLog, and the resource test loads
 * from a bundle folder it creates under Game.DataPath and checks the saved bundle index and the
 * failure logging.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Starts the game with LANG set to the given value and LC_ALL cleared, since a set LC_ALL
    /// takes precedence over LANG. Both are restored in finally, so later tests see the old
    /// environment even if Start throws.
    /// </summary>
    static void StartWithLanguage(string lang)
    {
        string oldLang = Environment.GetEnvironmentVariable("LANG");
        string oldAll = Environment.GetEnvironmentVariable("LC_ALL");
        Environment.SetEnvironmentVariable("LANG", lang);
        Environment.SetEnvironmentVariable("LC_ALL", null);
        try
        {
            Game.Start();
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANG", oldLang);
            Environment.SetEnvironmentVariable("LC_ALL", oldAll);
        }
    }

    [Fact]
    public void LanguageComesFromTheSystemAndSwitchesEveryShownText()
    {
        StartWithLanguage("fr_FR.UTF-8");
        UILabel play = Game.Button(WindowID.ID.MainMenu, "Play").GetComponentInChildren<UILabel>();
        Assert.Equal(LanguageCode.FR, LocalizationManager.Instance.GetLanguage());
        Assert.Equal("Jouer", play.text);
        Assert.Equal("Tu n'as pas assez d'or.", LocalizationManager.Instance.GetString("equipment_warning_toomuch"));

        // SetLanguage accepts a lowercase code and returns true, and labels already shown update
        // at once.
        Assert.True(LocalizationManager.Instance.SetLanguage("en"));
        Assert.Equal("Play", play.text);
        // JA is not offered, so the call returns false and English stays active.
        Assert.False(LocalizationManager.Instance.SetLanguage(LanguageCode.JA));
        Assert.Equal(LanguageCode.EN, LocalizationManager.Instance.GetLanguage());
        Assert.Equal(new[] { "EN", "FR" }, LocalizationManager.Instance.GetAllLanguages());
    }

    [Fact]
    public void UnofferedLanguageReadsEnglishAndUnknownKeysShowThemselves()
    {
        // German is not offered, so the game falls back to English text.
        StartWithLanguage("de_DE.UTF-8");
        Assert.Equal("Play", Game.Button(WindowID.ID.MainMenu, "Play").GetComponentInChildren<UILabel>().text);
        // An unknown key returns the key itself rather than null or an empty string.
        Assert.Equal("no_such_key", LocalizationManager.Instance.GetString("no_such_key"));
        Assert.Null(LocalizationManager.Instance.GetAsset("Logo"));
    }

    [Fact]
    public void AudioEventsHonourMuteVolumeLowPassAndStopByType()
    {
        Game.Start();
        Game.EnterLevel(0);
        Assert.True(Fabric.EventManager.Instance.IsPlaying("mus_pmk_roam"));
        int from = 0;
        // NewLog returns the log written since from and moves from forward, so this first call
        // skips everything logged during startup.
        Game.NewLog(ref from);

        Game.Press(WindowID.ID.Hud, "Pause");
        Game.Press(WindowID.ID.PausePopup, "Music");
        FabricManager.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmk_gold);
        FabricManager.Instance.PlayMusic(FabricManagerID.SoundEvent.mus_pmk_title, false);
        string log = Game.NewLog(ref from);
        Assert.Contains("set mi_pmk_ambiance 2D volume 0\n", log);
        // While paused the roam music plays through a low-pass; muting music then adds the muted
        // flag to it.
        Assert.Contains("set mus_pmk_roam 2D volume 1 low-pass\n", log);
        Assert.Contains("set mus_pmk_roam 2D volume 1 muted low-pass\n", log);
        // With the game paused, a sound effect plays at volume 0.
        Assert.Contains("play mi_pmk_gold 2D volume 0\n", log);
        Assert.Contains("stop mus_pmk_roam 2D", log);
        // New music stops the old track and starts with the current muted and low-pass settings.
        Assert.Contains("play mus_pmk_title 2D volume 1 muted low-pass", log);

        Game.Run(1f);
        Game.Press(WindowID.ID.PausePopup, "Resume");
        Game.Run(1f);
        FabricManager.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmk_gold);
        FabricManager.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_purchase);
        log = Game.NewLog(ref from);
        // On resume the low-pass is dropped while the music mute remains, and ambiance returns to
        // volume 1.
        Assert.Contains("set mus_pmk_title 2D volume 1 muted\n", log);
        Assert.Contains("set mi_pmk_ambiance 2D volume 1\n", log);
        Assert.Contains("play mi_pmk_gold 2D volume 1\n", log);

        // Stopping the sfx type ends mi_pmk_gold only; the UI sound and the music keep playing.
        FabricManager.Instance.StopSoundType(FabricManager.SoundType.sfx);
        Assert.False(Fabric.EventManager.Instance.IsPlaying("mi_pmk_gold"));
        Assert.True(Fabric.EventManager.Instance.IsPlaying("UI_pmk_purchase"));
        Assert.True(Fabric.EventManager.Instance.IsPlaying("mus_pmk_title"));
    }

    [Fact]
    public void ResourcesLoadLocallyOrFromTheirIndexedBundle()
    {
        Game.Start();
        string bundle = Path.Combine(Game.DataPath, "bundle");
        Directory.CreateDirectory(bundle);
        File.WriteAllText(Path.Combine(bundle, "UI_Icon.txt"), "from the bundle");
        string loaded = null;
        // Records the request id and the loaded text, or null, so each load below can be told
        // apart.
        ResourcesManager.GetResourceCallback callback = delegate (string id, UnityEngine.Object resource) { loaded = id + ":" + (resource == null ? "null" : ((TextAsset)resource).text); };

        ResourcesManager.Instance.GetResource("Languages", "Strings", typeof(TextAsset), callback, "local", false);
        // A local load with false as the last argument reports at once, without a frame, and
        // returns the strings table whose header begins KEY, EN, FR.
        Assert.StartsWith("local:KEY\tEN\tFR", loaded);

        Assert.True(ResourcesManager.Instance.Add("UI_Icon", bundle, 2));
        // Add refuses a second entry for a key it already holds.
        Assert.False(ResourcesManager.Instance.Add("UI_Icon", "elsewhere", 2));
        ResourcesManager.Instance.GetResource("UI", "Icon", typeof(TextAsset), callback, "bundle", true);
        // A load from a bundle finishes only after a frame has run.
        Game.Run(Game.FRAME);
        Assert.Equal("bundle:from the bundle", loaded);

        MemoryStream index = new MemoryStream();
        ResourcesManager.Instance.SaveGame(new BinaryWriter(index));
        // SaveGame writes the bundle index; after ResetData the key is unknown, and LoadGame
        // restores it so the next load finds the bundle again.
        ResourcesManager.Instance.ResetData();
        ResourcesManager.Instance.GetResource("UI", "Icon", typeof(TextAsset), callback, "reset", false);
        Assert.Equal("reset:null", loaded);
        index.Seek(0, SeekOrigin.Begin);
        ResourcesManager.Instance.LoadGame(new BinaryReader(index));
        ResourcesManager.Instance.GetResource("UI", "Icon", typeof(TextAsset), callback, "again", false);
        Game.Run(Game.FRAME);
        Assert.Equal("again:from the bundle", loaded);

        string preload = string.Empty;
        ResourcesManager.Instance.PreLoadBundle(bundle, 1, delegate (string name, bool ok) { preload += ok; });
        ResourcesManager.Instance.PreLoadBundle(Path.Combine(bundle, "missing"), 1, delegate (string name, bool ok) { preload += ok; });
        Game.Run(Game.FRAME);
        // Preload callbacks report true for the existing folder and then false for the missing
        // path.
        Assert.Equal("TrueFalse", preload);

        ResourcesManager.Instance.GetResource("UI", "Icon", typeof(TextAsset), callback, "forced", true);
        Game.Run(3 * Game.FRAME);
        Directory.Delete(bundle, true);
        int from = 0;
        Game.NewLog(ref from);
        ResourcesManager.Instance.GetResource("UI", "Icon", typeof(TextAsset), callback, "reopened", false);
        Game.Run(Game.FRAME);
        Assert.Equal("reopened:null", loaded);
        // After the bundle folder is deleted, a new load reports null and logs that it cannot open
        // the bundle path.
        Assert.Contains("Unable to open bundle : " + bundle, Game.NewLog(ref from));
    }
}
