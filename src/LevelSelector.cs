/*
 * Clones a template button for each designed level and enables only the unlocked ones. A click
 * records the chosen level, then fades the window out; when the fade-out completes, the window
 * pops itself and either loads Gameplay or returns to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One button per level of LevelInfoManager, made from m_LevelButton; locked levels cannot be
/// chosen. A chosen level is played in Gameplay. Reached from Pause, so it runs in normal time.
/// </summary>
public class LevelSelector : Window
{
    public UIButton m_LevelButton;

    private List<UIButton> m_LevelButtons = new List<UIButton>();
    private bool bPlay;

    protected override void Start()
    {
        base.Start();
        // This is set before anything else, so the fade and any level loaded from here run at
        // normal speed.
        Time.timeScale = 1f;

        // Clones are named Level1, Level2 and so on, and parented beside the template so they
        // share its layout. GetLevelInfo adds locked entries for levels not yet saved, so such
        // buttons appear disabled.
        for (int i = 0; i < Singleton<LevelInfoManager>.Instance.m_LevelInfo.Length; i++)
        {
            GameObject _Button = Instantiate(m_LevelButton.gameObject) as GameObject;
            _Button.name = "Level" + (i + 1);
            _Button.transform.parent = m_LevelButton.transform.parent;
            _Button.GetComponentInChildren<UILabel>().text = (i + 1).ToString();
            _Button.GetComponent<UIButton>().isEnabled = !Singleton<ProgressionManager>.Instance.GetLevelInfo(i).m_Lock;
            m_LevelButtons.Add(_Button.GetComponent<UIButton>());
        }
        // The template is hidden after cloning, and it never enters m_LevelButtons.
        m_LevelButton.gameObject.SetActive(false);
    }

    public void OnClick_Level(GameObject i_Button)
    {
        // Buttons were added in level order, so a button's list index is its zero-based level
        // number; a button not in the list would give -1.
        Singleton<ProgressionManager>.Instance.m_CurrentLevel = m_LevelButtons.IndexOf(i_Button.GetComponent<UIButton>());
        bPlay = true;
        // The actual choice is acted on in OnFadeOutComplete, once the fade has finished.
        m_SM.SetState(WindowState.STATE_FADEOUT);
    }

    public void OnClick_Back()
    {
        m_SM.SetState(WindowState.STATE_FADEOUT);
    }

    public void OnFadeOutComplete()
    {
        // The window pops itself first, then either starts loading the level or pushes the main
        // menu at the same display index.
        PopSelf();
        if (bPlay)
        {
            Application.LoadLevelAsync("Gameplay");
        }
        else
        {
            Singleton<WindowsManager>.Instance.PushWindow(WindowID.ID.MainMenu, 0, null, "Windows", GetDisplayIndex());
        }
    }

    public void OnFadeInComplete()
    {
        m_SM.SetState(WindowState.STATE_IDLE);
    }
}
