/// <summary>
/// Tween groups of the window fades.
/// </summary>
public enum EVENT_ID
{
    MSG_FADE_IN = 1,
    MSG_FADE_OUT = 2
}
