/*
 * Presents the end-of-level result. On a win, Awake marks the current level reported and unlocks
 * the next one; on a loss it plays the lose intro. Awake also schedules the timed sound cues. On a
 * win, Start grants the rewards, fills the labels, saves and logs analytics, then treats the
 * fade-in as done. Delayed Invoke calls start three count-ups that Update animates over
 * mTallyTimer seconds. Each button plays an out animation, tells gameplay which screen follows,
 * stops the tally sound and removes the window one second later.
 */
using UnityEngine;

public class ResultPopup : Window
{
    public UILabel m_TitleLabelA;
    public UILabel m_TitleLabelB;
    public UILabel m_TitleLabelC;

    public UILabel m_EquipLabel;
    public UILabel m_FoundLabel;
    public UILabel m_EnemyLabel;
    public UILabel m_CoinFound;
    public UILabel m_CoinTotal;
    public Animation oAnim;

    /// <summary>
    /// Final values the three count-ups reach; Start sets them on a win, and they stay zero on a
    /// loss.
    /// </summary>
    int m_EnemyTally;
    int m_GoldRewardTally;
    int m_GoldLevelTally;
    /// <summary>
    /// Count-up progress from 0 to 1, advanced in Update.
    /// </summary>
    float m_EnemyPercent;
    float m_GoldRewardPercent;
    float m_GoldLevelPercent;
    /// <summary>
    /// Set by the delayed *_In callbacks; Update animates a count-up only while its flag is true
    /// and clears the flag when progress hits 1.
    /// </summary>
    bool m_EnemyTallyStart;
    bool m_GoldRewardStart;
    bool m_GoldLevelStart;

    protected override void Awake()
    {
        base.Awake();

        ProgressionManager.LevelInfo _CurrentLevelInfo = Singleton<ProgressionManager>.Instance.GetLevelInfo(Singleton<ProgressionManager>.Instance.m_CurrentLevel);
        ProgressionManager.LevelInfo _NextLevelInfo = Singleton<ProgressionManager>.Instance.GetLevelInfo(Singleton<ProgressionManager>.Instance.m_CurrentLevel + 1);

        if (Singleton<GameplayManager>.Instance.m_win == true)
        {
            // On a win the current level is flagged as reported and the next level is unlocked.
            _CurrentLevelInfo.m_Reported = true;
            _NextLevelInfo.m_Lock = false;
        }
        else
        {
            // Only the lose intro animation is started here; a win starts none.
            oAnim.Play("ResultPopupLoseIN");
        }

        Singleton<FabricManager>.Instance.StopSoundType(FabricManager.SoundType.sfx);

        // Scheduling from Awake makes every Invoke delay count from the window's creation.
        SetSoundTiming();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        if (Singleton<GameplayManager>.Instance.m_win == true)
        {
            if (Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Accessory != ProgressionManager.ProgressionSaveInfo.Accessory.None)
            {
                // The accessory enum value is used directly as the index into the saved accessory
                // array.
                int _OrbIndex = (int)(Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Accessory);
                // Unlocking only happens when the item is still locked; an owned item is left
                // unchanged.
                if (Singleton<ProgressionManager>.Instance.SaveGameInfo.m_Accessory[_OrbIndex].m_Unlock == false)
                {
                    Singleton<ProgressionManager>.Instance.SaveGameInfo.m_Accessory[_OrbIndex].m_Unlock = true;
                }
            }

            if (Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Wand != ProgressionManager.ProgressionSaveInfo.Wand.None)
            {
                int _OrbIndex = (int)(Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Wand);
                if (Singleton<ProgressionManager>.Instance.SaveGameInfo.m_Wand[_OrbIndex].m_Unlock == false)
                {
                    Singleton<ProgressionManager>.Instance.SaveGameInfo.m_Wand[_OrbIndex].m_Unlock = true;
                }
            }

            if (Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Title != ProgressionManager.ProgressionSaveInfo.Title.None)
            {
                // The title is stored as an int and replaces any title saved before.
                Singleton<ProgressionManager>.Instance.SaveGameInfo.m_Title = (int)Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Title;
            }
            
            //Fill the values for the tally
            Singleton<EquipmentManager>.Instance.Gold += Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Gold;

            // Enemy count and reward gold become count-up targets, and their labels start at "0"
            // until the tallies begin.
            m_EnemyTally = Singleton<LevelBuilder>.Instance.mTotalEnemy;
            m_EnemyLabel.text = "0";

            m_GoldRewardTally = Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Gold;
            m_FoundLabel.text = "0";

            // Example: with 30 coins picked up and a 50 gold reward, mCoinThisLevel becomes 80.
            // The reward tally targets 50, and total Gold also grew by 50 above.
            Singleton<LevelBuilder>.Instance.mCoinThisLevel += Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Gold;

            m_GoldLevelTally = Singleton<LevelBuilder>.Instance.mCoinThisLevel;
            m_CoinFound.text = "0";

            // An accessory reward wins over a wand for this label. Keys are one-based, so
            // accessory index 0 looks up "result_popup_accessory_1".
            if (Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Accessory != ProgressionManager.ProgressionSaveInfo.Accessory.None)
            {
                int _OrbIndex = (int)(Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Accessory);
                m_EquipLabel.text = Singleton<LocalizationManager>.Instance.GetString("result_popup_accessory_" + (_OrbIndex + 1));
            }
            else if (Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Wand != ProgressionManager.ProgressionSaveInfo.Wand.None)
            {
                int _OrbIndex = (int)(Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Wand);
                m_EquipLabel.text = Singleton<LocalizationManager>.Instance.GetString("result_popup_wand_" + (_OrbIndex + 1));
            }
            else
            {
                // A single space stands in when there is no equipment reward.
                m_EquipLabel.text = " ";
            }


            // The key uses the enum's name from ToString, so each title value maps to its own key.
            // The same text goes to all three title labels.
            string _Title = Singleton<LocalizationManager>.Instance.GetString("result_popup_title_" + Singleton<LevelBuilder>.Instance.Info.m_Reward.m_Title.ToString());
            m_TitleLabelA.text = _Title;
            m_TitleLabelB.text = _Title;
            m_TitleLabelC.text = _Title;
            
            // Saving comes after every reward change from Awake and Start, so unlocks, title and
            // gold persist together.
            Singleton<SaveGameManager>.Instance.SaveAllSaveGame();

            Singleton<FabricManager>.Instance.PlayStinger(FabricManagerID.SoundEvent.stng_pmk_level);

            Singleton<FlurryManager>.Instance.LogEvent(Singleton<FlurryManager>.Instance.s_LEVEL_COMPLETE + (Singleton<ProgressionManager>.Instance.m_CurrentLevel + 1).ToString());
        }
        else
        {
            Singleton<FabricManager>.Instance.PlayStinger(FabricManagerID.SoundEvent.stng_pmk_death);

            Singleton<FlurryManager>.Instance.LogEvent(Singleton<FlurryManager>.Instance.s_LEVEL_FAILED + (Singleton<ProgressionManager>.Instance.m_CurrentLevel + 1).ToString());
        }

        // Total gold is shown on both outcomes; on a win it already includes the reward added
        // above.
        m_CoinTotal.text = Singleton<EquipmentManager>.Instance.Gold.ToString();

        // The fade-in is treated as done right away, so the success sound of a win plays and the
        // window enters Update at Start.
        OnFadeInComplete();
    }

    public void OnClick_Equip()
    {
        Debug.Log("OnClick_Equip");
        // The out animation is chosen by outcome to match the intro that was played.
        m_SM.SetState(StateMachine.State.FadeOut);

        if (Singleton<GameplayManager>.Instance.m_win == true)
        {
            oAnim.Play("ResultPopupWinOUT");
        }
        else
        {
            oAnim.Play("ResultPopupLoseOUT");
        }

        // Invoke finds the method by name, so this string must match OnFadeOutComplete. The
        // one-second delay lets the out animation play before removal.
        Invoke("OnFadeOutComplete", 1.0f);

        Singleton<GameplayManager>.Instance.OutroScreen(WindowID.ID.EquipScreen);
        // The tally loop is stopped in case a button is pressed while the gold count-up is still
        // running.
        Singleton<FabricManager>.Instance.StopSFX_2D(FabricManagerID.SoundEvent.UI_pmk_rs_tally);
    }

    public void OnClick_Resume()
    {
        Debug.Log("OnClick_Resume");
        m_SM.SetState(StateMachine.State.FadeOut);

        if (Singleton<GameplayManager>.Instance.m_win == true)
        {
            oAnim.Play("ResultPopupWinOUT");
        }
        else
        {
            oAnim.Play("ResultPopupLoseOUT");
        }

        Invoke("OnFadeOutComplete", 1.0f);

        Singleton<GameplayManager>.Instance.OutroScreen(WindowID.ID.LevelSelector);
        Singleton<FabricManager>.Instance.StopSFX_2D(FabricManagerID.SoundEvent.UI_pmk_rs_tally);
    }

    public void OnClick_Next()
    {
        Debug.Log("OnClick_Next");
        m_SM.SetState(StateMachine.State.FadeOut);

        bool bEndOfGame = false;
        if (Singleton<GameplayManager>.Instance.m_win == true)
        {
            // Example: with 10 levels and current index 9, the check 10 < 10 fails, so it becomes
            // end of game and the level selector is shown instead of a restart.
            if (Singleton<ProgressionManager>.Instance.m_CurrentLevel + 1 < Singleton<LevelInfoManager>.Instance.m_LevelInfo.Length)
                Singleton<ProgressionManager>.Instance.m_CurrentLevel++;
            else
                bEndOfGame = true;

            oAnim.Play("ResultPopupWinOUT");
        }
        else
        {
            oAnim.Play("ResultPopupLoseOUT");
        }

        if (bEndOfGame == false)
            Singleton<GameplayManager>.Instance.OutroScreen(WindowID.ID.RestartLevel);
        else
            Singleton<GameplayManager>.Instance.OutroScreen(WindowID.ID.LevelSelector);

        Invoke("OnFadeOutComplete", 1.0f);
        Singleton<FabricManager>.Instance.StopSFX_2D(FabricManagerID.SoundEvent.UI_pmk_rs_tally);
    }

    public void OnFadeInComplete()
    {
        if (Singleton<GameplayManager>.Instance.m_win == true)
        {
            // The success sound plays only on a win; either way the window enters Update.
            Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_rs_succes);
        }

        m_SM.SetState(StateMachine.State.Update);
    }

    public void OnFadeOutComplete()
    {
        Singleton<WindowsManager>.Instance.RemoveWindow(WindowID.ID.ResultPopup, GetDisplayIndex());
    }

    /// <summary>
    /// Seconds each count-up takes; every frame adds deltaTime / 2 to its progress.
    /// </summary>
    float mTallyTimer = 2.0f;

    protected override void Update()
    {
        base.Update();

        if (m_EnemyTallyStart == true)
        {
            // Example: at 60 fps each frame adds about 0.0083. At progress 0.5 with 24 enemies,
            // the label shows 12.
            m_EnemyPercent += Time.deltaTime / mTallyTimer;
            if (m_EnemyPercent >= 1.0f)
            {
                m_EnemyTallyStart = false;
                m_EnemyPercent = 1.0f;
            }
            // The int cast truncates, so the label only reaches the full count once progress is
            // clamped to 1.
            m_EnemyLabel.text = ((int)(m_EnemyPercent * m_EnemyTally)).ToString();
        }


        if (m_GoldRewardStart == true)
        {
            m_GoldRewardPercent += Time.deltaTime / mTallyTimer;
            if (m_GoldRewardPercent >= 1.0f)
            {
                m_GoldRewardStart = false;

                // The reward count-up starts last (2.25 s) and so ends last (about 4.25 s); the
                // tally sound that began at 1.75 s stops here.
                Singleton<FabricManager>.Instance.StopSFX_2D(FabricManagerID.SoundEvent.UI_pmk_rs_tally);

                m_GoldRewardPercent = 1.0f;
            }
            m_FoundLabel.text = ((int)(m_GoldRewardPercent * m_GoldRewardTally)).ToString();
        }


        if (m_GoldLevelStart == true)
        {
            m_GoldLevelPercent += Time.deltaTime / mTallyTimer;
            if (m_GoldLevelPercent >= 1.0f)
            {
                m_GoldLevelStart = false;
                m_GoldLevelPercent = 1.0f;
            }
            m_CoinFound.text = ((int)(m_GoldLevelPercent * m_GoldLevelTally)).ToString();
        }
    }

    /// <summary>
    /// On a win the cues fire at: frames 1.0 s, title 1.25 s, level gold 1.75 s, enemies 2.0 s,
    /// reward gold 2.25 s, buttons 3.5 s. A loss only plays the button sound at 1.0 s.
    /// </summary>
    void SetSoundTiming()
    {
        if (Singleton<GameplayManager>.Instance.m_win == true)
        {
            Invoke("TitleIn", 1.25f);
            Invoke("Box_In", 1.0f);
            Invoke("Btn_In", 3.5f);
            Invoke("GoldLevelTally_In", 1.75f);
            Invoke("EnemyTally_In", 2.0f);
            Invoke("GoldRewardTally_In", 2.25f);
        }
        else
        {
            Invoke("Btn_In", 1.0f);
        }
    }

    void TitleIn()
    {
        Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_rs_title);
    }

    void SuccessIn()
    {
        Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_rs_succes);
    }

    void Box_In()
    {
        Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_rs_frames);
    }

    void Btn_In()
    {
        Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_rs_buttons);
    }

    void EnemyTally_In()
    {
        m_EnemyTallyStart = true;
    }

    void GoldRewardTally_In()
    {
        m_GoldRewardStart = true;
    }

    void GoldLevelTally_In()
    {
        m_GoldLevelStart = true;
        // The looping tally sound starts with the first count-up and is stopped when the reward
        // count-up finishes or a button is pressed.
        Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_rs_tally);
    }
}
