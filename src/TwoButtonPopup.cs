/*
 * Popup with two choices; SetInfoPopup fills its labels and the caller assigns callback_1 and
 * callback_2. Each button copies its own callback into callbackEnd and starts the fade-out. When
 * the fade-out completes, that chosen callback runs, if set, before the window removes itself.
 */
using UnityEngine;

public class TwoButtonPopup : Window
{
    public UILabel m_TitleLabel;
    public UILabel m_MessageLabel;
    public UILabel m_ButtonLabel_1;
    public UILabel m_ButtonLabel_2;
    

    public m_CallbackEnd callback_1;
    public m_CallbackEnd callback_2;
    public m_CallbackEnd callbackEnd;

    public void OnClick_action_1()
    {
        // Copying instead of calling holds the action until the fade-out finishes. If callback_1
        // is null, this button just closes the popup.
        callbackEnd = callback_1;
        m_SM.SetState(StateMachine.State.FadeOut);
    }

    public void OnClick_action_2()
    {
        callbackEnd = callback_2;
        m_SM.SetState(StateMachine.State.FadeOut);
    }

    public void SetInfoPopup(string _Title, string _message, string _Button1, string _Button2)
    {
        m_TitleLabel.text = _Title;
        m_MessageLabel.text = _message;

        // Either button label may be missing on the prefab, so null labels are skipped.
        if (m_ButtonLabel_1 != null)
            m_ButtonLabel_1.text = _Button1;
        if (m_ButtonLabel_2 != null)
            m_ButtonLabel_2.text = _Button2;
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

        Singleton<WindowsManager>.Instance.RemoveWindow(WindowID.ID.TwoButtonPopup, GetDisplayIndex());
    }

    public delegate void m_CallbackEnd();
    public delegate void m_Callback_1();
    public delegate void m_Callback_2();
}
