using UnityEngine;

/// <summary>
/// On the first level, opens the tutorial pages of each moment once: the third crystal found, a
/// creature enchanted and the level cleared.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
    public TutorialPanel[] m_EnchantingPanels;
    public TutorialPanel[] m_DoorPanels;
    public TutorialPanel[] m_ClearLevelPanels;

    private bool bEnchantingDone;
    private bool bDoorDone;
    private bool bClearLevelDone;

    public void OpenEnchanting()
    {
        OpenTuto(ref bEnchantingDone, m_EnchantingPanels);
    }

    public void OpenDoor()
    {
        OpenTuto(ref bDoorDone, m_DoorPanels);
    }

    public void ClearLevel()
    {
        OpenTuto(ref bClearLevelDone, m_ClearLevelPanels);
    }

    private void OpenTuto(ref bool bDone, TutorialPanel[] i_Panels)
    {
        if (bDone || Singleton<ProgressionManager>.Instance.m_CurrentLevel != 0 || i_Panels.Length == 0)
        {
            return;
        }
        bDone = true;

        uint _ID = Singleton<WindowsManager>.Instance.PushWindow(WindowID.ID.TutorialPopup, 0, null, "Popups", 0);
        TutorialPopup _Popup = Singleton<WindowsManager>.Instance.GetWindow(_ID) as TutorialPopup;
        _Popup.InitTuto(i_Panels);
    }
}
