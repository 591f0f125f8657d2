/*
 * Registers builders for the window paths, the popup paths and the help and tutorial page paths.
 * Most builders create a root carrying the window script and give it paired fade tweens through
 * Fades. They then add labels and buttons whose target is that root and whose function names are
 * the script's handlers, and store the children the script reads in its public fields. Help and
 * tutorial pages are TutorialPanel objects that hold only localization keys derived from their own
 * path. The help popup and TutorialManager load these pages by path. The HUD and the result popup
 * are built without Fades.
 */
using UnityEngine;

/// <summary>
/// The window prefabs "Windows/&lt;WindowID&gt;" and "Popups/&lt;WindowID&gt;" and the help and
/// tutorial pages.
/// </summary>
public static partial class SceneContent
{
    static void RegisterWindows()
    {
        EngineHost.RegisterPrefab("Windows/MainBackground", BuildMainBackground);
        EngineHost.RegisterPrefab("Windows/MainMenu", BuildMainMenu);
        EngineHost.RegisterPrefab("Windows/LevelSelector", BuildLevelSelector);
        EngineHost.RegisterPrefab("Windows/Credits", BuildCredits);
        EngineHost.RegisterPrefab("Windows/EquipScreen", BuildEquipScreen);
        EngineHost.RegisterPrefab("Windows/Hud", BuildHud);
        // RestartLevel is built inline as a bare object with only its script.
        EngineHost.RegisterPrefab("Windows/RestartLevel", delegate { return Obj("RestartLevel", null).AddComponent<RestartLevel>().gameObject; });
        EngineHost.RegisterPrefab("Popups/OneButtonPopup", BuildOneButtonPopup);
        EngineHost.RegisterPrefab("Popups/TwoButtonPopup", BuildTwoButtonPopup);
        EngineHost.RegisterPrefab("Popups/OptionPopup", BuildOptionPopup);
        EngineHost.RegisterPrefab("Popups/HelpPopup", BuildHelpPopup);
        EngineHost.RegisterPrefab("Popups/PausePopup", BuildPausePopup);
        EngineHost.RegisterPrefab("Popups/ResultPopup", BuildResultPopup);
        EngineHost.RegisterPrefab("Popups/TutorialPopup", BuildTutorialPopup);

        foreach (string _Page in new string[] { "Help/Move", "Help/Chest", "Help/Enchant", "Tutorial/Enchanting_1", "Tutorial/Enchanting_2", "Tutorial/Door_1", "Tutorial/ClearLevel_1" })
        {
            // Each page path becomes a key by replacing '/' with '_', lowering the case and adding
            // the "tuto_" prefix: "Tutorial/Enchanting_1" gives "tuto_tutorial_enchanting_1". _Key
            // is declared in the loop body, so each delegate keeps its own key.
            string _Key = "tuto_" + _Page.Replace('/', '_').ToLower();
            EngineHost.RegisterPrefab(_Page, delegate { return BuildPage(_Key); });
        }
    }

    /// <summary>
    /// The panel stores key strings, not labels: "tuto_help_move" yields
    /// "tuto_help_move_instruction" and "tuto_help_move_description". Its UISprite sits on the same
    /// object.
    /// </summary>
    static GameObject BuildPage(string i_Key)
    {
        TutorialPanel _Panel = Obj("TutorialPanel", null).AddComponent<TutorialPanel>();
        _Panel.m_Label_Instruction = i_Key + "_instruction";
        _Panel.m_Label_Description = i_Key + "_description";
        _Panel.m_Sprite = _Panel.gameObject.AddComponent<UISprite>();
        return _Panel.gameObject;
    }

    static GameObject BuildMainBackground()
    {
        BackgroundWindow _Window = Obj("MainBackground", null).AddComponent<BackgroundWindow>();
        Fades(_Window.gameObject);
        // SparkFX is a plain child with no components.
        _Window.oSparkFX = Obj("SparkFX", _Window.transform);
        return _Window.gameObject;
    }

    static GameObject BuildMainMenu()
    {
        GameObject _Window = Obj("MainMenu", null);
        _Window.AddComponent<MainMenu>();
        Fades(_Window);
        Label(_Window.transform, "Title", "main_menu_title");
        // Each button targets the window root and names a MainMenu handler. The last argument
        // gives the button its localized child label.
        Button(_Window.transform, "Play", _Window, "OnClick_Play", "main_menu_play");
        Button(_Window.transform, "Equipment", _Window, "OnClick_Equipment", "main_menu_equipment");
        Button(_Window.transform, "Options", _Window, "OnClick_Options", "main_menu_options");
        return _Window;
    }

    static GameObject BuildLevelSelector()
    {
        LevelSelector _Window = Obj("LevelSelector", null).AddComponent<LevelSelector>();
        Fades(_Window.gameObject);
        Label(_Window.transform, "Title", "level_selector_title");
        // A single template Level button sits under a Levels container. It has no localization ID,
        // so its Number label is added separately and left for the script to fill.
        _Window.m_LevelButton = Button(Obj("Levels", _Window.transform).transform, "Level", _Window.gameObject, "OnClick_Level");
        Label(_Window.m_LevelButton.transform, "Number");
        Button(_Window.transform, "Back", _Window.gameObject, "OnClick_Back", "button_back");
        return _Window.gameObject;
    }

    static GameObject BuildCredits()
    {
        GameObject _Window = Obj("Credits", null);
        _Window.AddComponent<CreditsWindow>();
        Fades(_Window);
        Label(_Window.transform, "Title", "credits_title");
        // The panel's box is 600 by 400 while the text label is set to 1200 high, three times the
        // box height. CreditsScroller receives that label in oTextLabel.
        GameObject _Panel = Obj("Panel", _Window.transform);
        _Panel.AddComponent<UIPanel>();
        Box(_Panel, Vector3.zero, new Vector3(600f, 400f, 1f));
        UILabel _Text = Label(_Panel.transform, "Text", "credits_text");
        _Text.height = 1200;
        _Text.gameObject.AddComponent<CreditsScroller>().oTextLabel = _Text;
        Button(_Window.transform, "Back", _Window, "OnClick_Back", "button_back");
        return _Window;
    }

    static GameObject BuildEquipScreen()
    {
        EquipmentWindow _Window = Obj("EquipScreen", null).AddComponent<EquipmentWindow>();
        GameObject _Target = _Window.gameObject;
        Transform _Root = _Window.transform;
        Fades(_Target);
        Label(_Root, "Title", "equipment_screen_title");
        // Next and previous get no label child because no ID is given.
        _Window.oNextEquip = Button(_Root, "NextItem", _Target, "EquipNext");
        _Window.oPrevEquip = Button(_Root, "PrevItem", _Target, "EquipPrev");
        _Window.oAccessoryEquip = Button(_Root, "Accessory", _Target, "EquipAccessory", "equipment_screen_accessory");
        _Window.oWandEquip = Button(_Root, "Wand", _Target, "EquipWand", "equipment_screen_wand");
        _Window.oPrincessEquip = Button(_Root, "Princess", _Target, "EquipPrincess", "equipment_screen_princess");
        // Each slot button gets its own Animation with the IN and OUT clips, placed on the button
        // object itself.
        _Window.oAccessoryBtnAnim = Anim(_Window.oAccessoryEquip.gameObject, "animBtnEquipIN", "animBtnEquipOUT");
        _Window.oWandBtnAnim = Anim(_Window.oWandEquip.gameObject, "animBtnEquipIN", "animBtnEquipOUT");
        _Window.oPrincessBtnAnim = Anim(_Window.oPrincessEquip.gameObject, "animBtnEquipIN", "animBtnEquipOUT");
        // Accept has no ID, so a plain Label child is added and stored for the script to set.
        _Window.oAcceptBtn = Button(_Root, "Accept", _Target, "EquipAcceptBtn");
        _Window.oAcceptLabel = Label(_Window.oAcceptBtn.transform, "Label");
        Button(_Root, "Back", _Target, "OnClick_Back", "button_back");
        Button(_Root, "Play", _Target, "OnClick_Next", "button_play");
        _Window.oGoldLabel = Label(_Root, "Gold");
        _Window.oMPLabel = Label(_Root, "MP", "equipment_screen_mp");
        _Window.oCastLabel = Label(_Root, "Cast", "equipment_screen_cast");
        // Three MP stars and three cast stars start hidden. _Stars is reused for the second set
        // only after the first set is stored.
        GameObject[] _Stars = Hiddens("MpStar", _Root, 3);
        _Window.oMpStar_1 = _Stars[0];
        _Window.oMpStar_2 = _Stars[1];
        _Window.oMpStar_3 = _Stars[2];
        _Stars = Hiddens("CastStar", _Root, 3);
        _Window.oCastStar_1 = _Stars[0];
        _Window.oCastStar_2 = _Stars[1];
        _Window.oCastStar_3 = _Stars[2];
        // Each stat has three hidden modifier objects, each holding a Sign label. Fields pair by
        // number, e.g. m_StatModif_MP_2 with m_LabelStat_MP_2.
        GameObject[] _Modif = Hiddens("StatModif_MP_", _Root, 3);
        _Window.m_StatModif_MP_1 = _Modif[0];
        _Window.m_StatModif_MP_2 = _Modif[1];
        _Window.m_StatModif_MP_3 = _Modif[2];
        _Window.m_LabelStat_MP_1 = Label(_Modif[0].transform, "Sign");
        _Window.m_LabelStat_MP_2 = Label(_Modif[1].transform, "Sign");
        _Window.m_LabelStat_MP_3 = Label(_Modif[2].transform, "Sign");
        _Modif = Hiddens("StatModif_Cast_", _Root, 3);
        _Window.m_StatModif_Cast_1 = _Modif[0];
        _Window.m_StatModif_Cast_2 = _Modif[1];
        _Window.m_StatModif_Cast_3 = _Modif[2];
        _Window.m_LabelStat_Cast_1 = Label(_Modif[0].transform, "Sign");
        _Window.m_LabelStat_Cast_2 = Label(_Modif[1].transform, "Sign");
        _Window.m_LabelStat_Cast_3 = Label(_Modif[2].transform, "Sign");
        _Window.PurchaseFx = Anim(Obj("PurchaseFx", _Root), "fxPurchase");
        _Window.oPopupSprite = Obj("Background", _Root).AddComponent<UISprite>();

        // The menu preview gets four each of wand, princess, butterfly and butterfly-effect
        // objects, all inactive, plus a Model carrying an Animator and a MecanimControl.
        PlayerMenu _Menu = Obj("PlayerMenu", _Root).AddComponent<PlayerMenu>();
        _Menu.m_WandGameObj = Hiddens("Wand", _Menu.transform, 4);
        _Menu.m_PrincessGameObj = Hiddens("Princess", _Menu.transform, 4);
        _Menu.m_PrincessButterfly = Hiddens("Butterfly", _Menu.transform, 4);
        _Menu.m_ButterflyFXs = Hiddens("ButterflyFX", _Menu.transform, 4);
        GameObject _Model = Obj("Model", _Menu.transform);
        _Model.AddComponent<Animator>();
        _Menu.m_MecanimPrincess = _Model.AddComponent<MecanimControl>();
        _Window.m_PlayerMenu = _Menu;
        return _Target;
    }

    static GameObject BuildHud()
    {
        // The HUD gets no fade tweens. Its labels carry no IDs, so scripts fill the gold, the five
        // key counts and the enchanting text.
        HudWindow _Hud = Obj("Hud", null).AddComponent<HudWindow>();
        Transform _Root = _Hud.transform;
        _Hud.m_GoldLabel = Label(_Root, "Gold");
        // Key labels follow the Blue, Red, Yellow, Green, Purple order, the same order BuildKey
        // uses for crystal meshes.
        _Hud.m_KeyBlueLabel = Label(_Root, "KeyBlue");
        _Hud.m_KeyRedLabel = Label(_Root, "KeyRed");
        _Hud.m_KeyYellowLabel = Label(_Root, "KeyYellow");
        _Hud.m_KeyGreenLabel = Label(_Root, "KeyGreen");
        _Hud.m_KeyPurpleLabel = Label(_Root, "KeyPurple");
        _Hud.m_EnchantingLabel = Label(_Root, "Enchanting");
        _Hud.oAlert = Hidden("Alert", _Root);
        _Hud.oCollectCoin = Anim(Obj("CollectCoin", _Root), "animCollectCoin");
        Button(_Root, "Pause", _Hud.gameObject, "OnClick_Pause");

        // SimonzManager sits on the HUD object itself. The five gem buttons target that object and
        // name OnClick_Gem1 to OnClick_Gem5.
        SimonzManager _Simonz = _Hud.gameObject.AddComponent<SimonzManager>();
        _Simonz.oPanel = Obj("Simonz", _Root);
        _Simonz.m_ShownGem = Obj("ShownGem", _Simonz.oPanel.transform).AddComponent<UISprite>();
        _Simonz.m_GemButtons = new UIButton[5];
        for (int i = 0; i < 5; i++)
        {
            _Simonz.m_GemButtons[i] = Button(_Simonz.oPanel.transform, "Gem" + (i + 1), _Hud.gameObject, "OnClick_Gem" + (i + 1));
        }
        return _Hud.gameObject;
    }

    static GameObject BuildOneButtonPopup()
    {
        OneButtonPopup _Popup = Obj("OneButtonPopup", null).AddComponent<OneButtonPopup>();
        Fades(_Popup.gameObject);
        _Popup.m_TitleLabel = Label(_Popup.transform, "Title");
        _Popup.m_MessageLabel = Label(_Popup.transform, "Message");
        // Button is called without an ID, so it adds no label. The Label call around it adds the
        // one child label the popup stores.
        _Popup.m_ButtonLabel = Label(Button(_Popup.transform, "OK", _Popup.gameObject, "OnClick_Resume").transform, "Label");
        return _Popup.gameObject;
    }

    static GameObject BuildTwoButtonPopup()
    {
        TwoButtonPopup _Popup = Obj("TwoButtonPopup", null).AddComponent<TwoButtonPopup>();
        Fades(_Popup.gameObject);
        _Popup.m_TitleLabel = Label(_Popup.transform, "Title");
        _Popup.m_MessageLabel = Label(_Popup.transform, "Message");
        // Same pattern as the one-button popup, with one stored label per action button.
        _Popup.m_ButtonLabel_1 = Label(Button(_Popup.transform, "Button1", _Popup.gameObject, "OnClick_action_1").transform, "Label");
        _Popup.m_ButtonLabel_2 = Label(Button(_Popup.transform, "Button2", _Popup.gameObject, "OnClick_action_2").transform, "Label");
        return _Popup.gameObject;
    }

    static GameObject BuildOptionPopup()
    {
        OptionPopup _Popup = Obj("OptionPopup", null).AddComponent<OptionPopup>();
        Fades(_Popup.gameObject);
        Label(_Popup.transform, "Title", "option_popup_title");
        // Reads back the UISprite that Button always adds, so the script holds each toggle
        // button's sprite.
        _Popup.oMusicSprite = Button(_Popup.transform, "Music", _Popup.gameObject, "OnMusicChange").GetComponent<UISprite>();
        _Popup.oSFXSprite = Button(_Popup.transform, "Sound", _Popup.gameObject, "OnSFXChange").GetComponent<UISprite>();
        Button(_Popup.transform, "Help", _Popup.gameObject, "OnClick_Help", "button_help");
        Button(_Popup.transform, "Credits", _Popup.gameObject, "OnClick_Credits", "button_credits");
        Button(_Popup.transform, "OK", _Popup.gameObject, "OnClick_OK", "button_ok");
        return _Popup.gameObject;
    }

    static GameObject BuildHelpPopup()
    {
        HelpPopup _Popup = Obj("HelpPopup", null).AddComponent<HelpPopup>();
        Fades(_Popup.gameObject);
        Label(_Popup.transform, "Title", "help_popup_title");
        _Popup.m_Label_Instruction = Label(_Popup.transform, "Instruction");
        _Popup.m_Label_Description = Label(_Popup.transform, "Description");
        _Popup.m_Label_Pages = Label(_Popup.transform, "Pages");
        _Popup.m_LeftArrow = Button(_Popup.transform, "Left", _Popup.gameObject, "ArrowLeft");
        _Popup.m_RightArrow = Button(_Popup.transform, "Right", _Popup.gameObject, "ArrowRight");
        _Popup.m_TutoHolder = Obj("TutoHolder", _Popup.transform);
        // The three help pages are loaded by paths registered in RegisterWindows. TutoHolder is an
        // empty child.
        _Popup.m_TutoPanels = new TutorialPanel[] { Load<TutorialPanel>("Help/Move"), Load<TutorialPanel>("Help/Chest"), Load<TutorialPanel>("Help/Enchant") };
        Button(_Popup.transform, "OK", _Popup.gameObject, "OnClick_OK", "button_ok");
        return _Popup.gameObject;
    }

    static GameObject BuildPausePopup()
    {
        PausePopup _Popup = Obj("PausePopup", null).AddComponent<PausePopup>();
        Fades(_Popup.gameObject);
        Label(_Popup.transform, "Title", "pause_popup_title");
        // Same music and sound toggle pattern as the option popup. Resume, quit and help then get
        // localized buttons.
        _Popup.oMusicSprite = Button(_Popup.transform, "Music", _Popup.gameObject, "OnMusicChange").GetComponent<UISprite>();
        _Popup.oSFXSprite = Button(_Popup.transform, "Sound", _Popup.gameObject, "OnSFXChange").GetComponent<UISprite>();
        Button(_Popup.transform, "Resume", _Popup.gameObject, "OnClick_Resume", "button_resume");
        Button(_Popup.transform, "Quit", _Popup.gameObject, "OnClick_Quit", "button_quit");
        Button(_Popup.transform, "Help", _Popup.gameObject, "OnClick_Help", "button_help");
        return _Popup.gameObject;
    }

    static GameObject BuildResultPopup()
    {
        // Built without Fades. One Animation on the popup root holds the win and lose IN and OUT
        // clips, and every label is left unlocalized for the script.
        ResultPopup _Popup = Obj("ResultPopup", null).AddComponent<ResultPopup>();
        Transform _Root = _Popup.transform;
        _Popup.m_TitleLabelA = Label(_Root, "TitleA");
        _Popup.m_TitleLabelB = Label(_Root, "TitleB");
        _Popup.m_TitleLabelC = Label(_Root, "TitleC");
        _Popup.m_EquipLabel = Label(_Root, "Equip");
        _Popup.m_FoundLabel = Label(_Root, "Found");
        _Popup.m_EnemyLabel = Label(_Root, "Enemy");
        _Popup.m_CoinFound = Label(_Root, "CoinFound");
        _Popup.m_CoinTotal = Label(_Root, "CoinTotal");
        _Popup.oAnim = Anim(_Popup.gameObject, "ResultPopupWinIN", "ResultPopupLoseIN", "ResultPopupWinOUT", "ResultPopupLoseOUT");
        Button(_Root, "Equip", _Popup.gameObject, "OnClick_Equip", "button_equip");
        // The Resume button carries the "button_levels" label key.
        Button(_Root, "Resume", _Popup.gameObject, "OnClick_Resume", "button_levels");
        Button(_Root, "Next", _Popup.gameObject, "OnClick_Next", "button_next");
        return _Popup.gameObject;
    }

    static GameObject BuildTutorialPopup()
    {
        // Unlike HelpPopup, no pages are assigned here. The arrows, labels and empty TutoHolder
        // are stored for the script.
        TutorialPopup _Popup = Obj("TutorialPopup", null).AddComponent<TutorialPopup>();
        Fades(_Popup.gameObject);
        _Popup.m_Label_Instruction = Label(_Popup.transform, "Instruction");
        _Popup.m_Label_Description = Label(_Popup.transform, "Description");
        _Popup.m_LeftArrow = Button(_Popup.transform, "Left", _Popup.gameObject, "ArrowLeft");
        _Popup.m_RightArrow = Button(_Popup.transform, "Right", _Popup.gameObject, "ArrowRight");
        _Popup.m_TutoHolder = Obj("TutoHolder", _Popup.transform);
        Button(_Popup.transform, "OK", _Popup.gameObject, "OnClick_OK", "button_ok");
        return _Popup.gameObject;
    }
}
