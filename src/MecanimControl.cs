/*
 * Callbacks are registered for an animator state and a normalized time. LateUpdate compares this
 * frame's time on layer 0 with the last frame's to detect each crossing of that time, including
 * one on every loop. An event marked as once is removed when it fires.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays animator states by name or hash and calls back when the current state passes a given
/// normalized time, on every loop, or once when asked.
/// </summary>
public class MecanimControl : MonoBehaviour
{
    public delegate void AnimEvent(int i_Type);

    private class EventInfo
    {
        public int m_State;
        public float m_Time;
        public int m_Type;
        public AnimEvent m_Callback;
        public bool m_Once;
    }

    public Animator m_Anim;

    private List<EventInfo> m_Events = new List<EventInfo>();
    private int m_LastState;
    private float m_LastTime;

    void Awake()
    {
        if (m_Anim == null)
        {
            m_Anim = GetComponent<Animator>();
        }
    }

    public void SetTarget(string i_State)
    {
        // The name is prefixed with "Base Layer." before hashing, so only states on the base layer
        // can be targeted by name.
        SetTarget(Animator.StringToHash("Base Layer." + i_State));
    }

    public void SetTarget(int i_StateHash)
    {
        m_Anim.Play(i_StateHash);
    }

    public int GetCurrentState()
    {
        return m_Anim.GetCurrentAnimatorStateInfo(0).nameHash;
    }

    public void AddEvent(string i_State, float i_Time, int i_Type, AnimEvent i_Callback, bool i_Once = false)
    {
        AddEvent(Animator.StringToHash("Base Layer." + i_State), i_Time, i_Type, i_Callback, i_Once);
    }

    public void AddEvent(int i_StateHash, float i_Time, int i_Type, AnimEvent i_Callback, bool i_Once = false)
    {
        m_Events.Add(new EventInfo { m_State = i_StateHash, m_Time = i_Time, m_Type = i_Type, m_Callback = i_Callback, m_Once = i_Once });
    }

    void LateUpdate()
    {
        AnimatorStateInfo _Info = m_Anim.GetCurrentAnimatorStateInfo(0);
        float _Time = _Info.normalizedTime;
        // On a state change, or when normalized time goes backwards, the last time resets to just
        // below 0. This lets an event at time 0 fire on entering the state.
        if (_Info.nameHash != m_LastState || _Time < m_LastTime)
        {
            m_LastState = _Info.nameHash;
            m_LastTime = -0.0001f;
        }

        // The loop runs over a copy, so removing once-only events, or a callback adding events,
        // does not disturb it.
        foreach (EventInfo _Event in m_Events.ToArray())
        {
            // An event fires when the whole part of (time minus event time) has grown since the
            // last frame, meaning the time passed the event time plus some whole number of loops.
            // For an event at 0.5, going from 1.4 to 1.6 gives floor(1.1) = 1 against floor(0.9) =
            // 0, so it fires on the second loop.
            if (_Event.m_State == _Info.nameHash && Mathf.Floor(_Time - _Event.m_Time) > Mathf.Floor(m_LastTime - _Event.m_Time) && _Time >= _Event.m_Time)
            {
                if (_Event.m_Once)
                {
                    m_Events.Remove(_Event);
                }
                _Event.m_Callback(_Event.m_Type);
            }
        }
        m_LastTime = _Time;
    }
}
