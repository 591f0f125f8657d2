using System.Collections.Generic;

/// <summary>
/// Integer states with LOAD, UPDATE and UNLOAD callbacks. SetState unloads the current state and
/// loads the new one; setting the current state again does nothing.
/// </summary>
public class StateMachine
{
    public enum CallbackType
    {
        LOAD,
        UPDATE,
        UNLOAD
    }

    public static class State
    {
        public const int FadeIn = 1;
        public const int Update = 2;
        public const int FadeOut = 3;
    }

    public delegate void StateCallback();

    private Dictionary<int, StateCallback[]> m_States = new Dictionary<int, StateCallback[]>();
    private int m_CurrentState = -1;

    public int CurrentState
    {
        get { return m_CurrentState; }
    }

    public void AddState(int i_State)
    {
        m_States[i_State] = new StateCallback[3];
    }

    public void AddCallback(int i_State, CallbackType i_Type, StateCallback i_Callback)
    {
        m_States[i_State][(int)i_Type] = i_Callback;
    }

    public void SetState(int i_State)
    {
        if (i_State == m_CurrentState)
        {
            return;
        }

        Run(m_CurrentState, CallbackType.UNLOAD);
        m_CurrentState = i_State;
        Run(m_CurrentState, CallbackType.LOAD);
    }

    public void OnUpdate()
    {
        Run(m_CurrentState, CallbackType.UPDATE);
    }

    /// <summary>
    /// States only have LOAD, UPDATE and UNLOAD callbacks, so the late and fixed steps have nothing
    /// to run.
    /// </summary>
    public void OnLateUpdate()
    {
    }

    public void OnFixedUpdate()
    {
    }

    private void Run(int i_State, CallbackType i_Type)
    {
        StateCallback[] callbacks;
        if (m_States.TryGetValue(i_State, out callbacks) && callbacks[(int)i_Type] != null)
        {
            callbacks[(int)i_Type]();
        }
    }
}
