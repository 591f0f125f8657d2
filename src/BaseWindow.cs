/*
 * Clicking Done starts a fade-out, and when it finishes the window removes itself from the
 * manager; finishing the fade-in sets it idle.
 */
using UnityEngine;

public class BaseWindow : Window
{
    public BaseWindow()
    {

    }
    public void OnClick_Done()
    {
        m_SM.SetState(WindowState.STATE_FADEOUT);
    }

    public void OnFadeOutComplete()
    {
        Singleton<WindowsManager>.Instance.RemoveWindow(m_WindowID, GetDisplayIndex());
    }

    public void OnFadeInComplete()
    {
        m_SM.SetState(WindowState.STATE_IDLE);
    }
}
