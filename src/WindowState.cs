/// <summary>
/// The window states, the same numbers as StateMachine.State.
/// </summary>
public class WindowState
{
    public const int STATE_FADEIN = StateMachine.State.FadeIn;
    public const int STATE_IDLE = StateMachine.State.Update;
    public const int STATE_FADEOUT = StateMachine.State.FadeOut;
}
