using UnityEngine;

/// <summary>
/// Root of the persistent managers. Opens the background and fades it in on the main menu.
/// </summary>
public class ApplicationManager : Singleton<ApplicationManager>
{
    public override void Awake()
    {
        m_DontDestroyOnLoad = true;
        base.Awake();
    }

    void Start()
    {
        uint _ID = Singleton<WindowsManager>.Instance.PushWindow(WindowID.ID.MainBackground, 0, null, "Windows", 0);
        BackgroundWindow _Background = Singleton<WindowsManager>.Instance.GetWindow(_ID) as BackgroundWindow;
        _Background.FadeIn(WindowID.ID.MainMenu);
    }
}
