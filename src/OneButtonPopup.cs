/*
 * Shows a message popup with one button; SetInfoPopup fills its labels. Pressing the button starts
 * the fade-out. When the fade-out completes, the optional callbackEnd runs before the window
 * removes itself.
 */
using UnityEngine;

public class OneButtonPopup : Window
{
    public UILabel m_TitleLabel;
    public UILabel m_MessageLabel;
    public UILabel m_ButtonLabel;

    public m_CallbackEnd callbackEnd;

    public void OnClick_Resume()
    {
        m_SM.SetState(StateMachine.State.FadeOut);
    }

    public void SetInfoPopup(string _Title, string _message, string _Button)
    {
        m_TitleLabel.text = _Title;
        m_MessageLabel.text = _message;

        // The button label is optional on the prefab, so a null label is skipped.
        if(m_ButtonLabel != null)
            m_ButtonLabel.text = _Button;
    }

    public void OnFadeInComplete()
    {
        m_SM.SetState(StateMachine.State.Update);
    }

    public void OnFadeOutComplete()
    {
        if (callbackEnd != null)
        {
            callbackEnd();
        }
        
        Singleton<WindowsManager>.Instance.RemoveWindow(WindowID.ID.OneButtonPopup, GetDisplayIndex());
    }

    public delegate void m_CallbackEnd();
}
