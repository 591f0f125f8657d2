/*
 * Builds a state machine with fade-in, idle and fade-out states whose enter callbacks start the
 * matching fade tween. It also keeps the id and display index given by WindowsManager so the
 * window can remove itself.
 */
using UnityEngine;

/// <summary>
/// Base of every window. Start enters the fade-in; entering a fade state plays the TweenAlpha of
/// that group, whose end calls the window's OnFadeInComplete or OnFadeOutComplete.
/// </summary>
public class Window : MonoBehaviour
{
    protected StateMachine m_SM;
    protected WindowID.ID m_WindowID;
    private int m_DisplayIndex;

    private TweenAlpha m_FadeIn;
    private TweenAlpha m_FadeOut;

    public void SetWindowInfo(WindowID.ID i_ID, int i_DisplayIndex)
    {
        m_WindowID = i_ID;
        m_DisplayIndex = i_DisplayIndex;
    }

    protected virtual void Awake()
    {
        m_SM = new StateMachine();
        m_SM.AddState(WindowState.STATE_FADEIN);
        m_SM.AddState(WindowState.STATE_IDLE);
        m_SM.AddState(WindowState.STATE_FADEOUT);
        m_SM.AddCallback(WindowState.STATE_FADEIN, StateMachine.CallbackType.LOAD, StateFadeIn_Enter);
        m_SM.AddCallback(WindowState.STATE_IDLE, StateMachine.CallbackType.LOAD, StateIdle_Enter);
        m_SM.AddCallback(WindowState.STATE_FADEOUT, StateMachine.CallbackType.LOAD, StateFadeOut_Enter);

        // A tween in neither group is ignored, and if two match, the later one wins. With no
        // match, entering that fade state starts nothing.
        foreach (TweenAlpha _Tween in GetComponents<TweenAlpha>())
        {
            if (_Tween.tweenGroup == (int)EVENT_ID.MSG_FADE_IN)
            {
                m_FadeIn = _Tween;
            }
            else if (_Tween.tweenGroup == (int)EVENT_ID.MSG_FADE_OUT)
            {
                m_FadeOut = _Tween;
            }
        }
    }

    protected virtual void Start()
    {
        // The machine starts at -1, which has no callbacks, so this first change only runs the
        // fade-in enter.
        m_SM.SetState(WindowState.STATE_FADEIN);
    }

    protected virtual void Update()
    {
        m_SM.OnUpdate();
    }

    protected virtual void StateIdle_Enter()
    {
    }

    private void StateFadeIn_Enter()
    {
        PlayTween(m_FadeIn);
    }

    private void StateFadeOut_Enter()
    {
        PlayTween(m_FadeOut);
    }

    private void PlayTween(TweenAlpha i_Tween)
    {
        if (i_Tween != null)
        {
            // Resetting first makes a re-entered fade play from its start instead of finishing at
            // once.
            i_Tween.Reset();
            i_Tween.enabled = true;
        }
    }

    protected int GetDisplayIndex()
    {
        return m_DisplayIndex;
    }

    protected void PopSelf()
    {
        // This is the newest window with this id on this display, since an id is open only once
        // per display.
        Singleton<WindowsManager>.Instance.RemoveWindow(m_WindowID, m_DisplayIndex);
    }
}
