/// <summary>
/// Low mode drops the optional effects; it is off unless set.
/// </summary>
public class ShaderManager : Singleton<ShaderManager>
{
    public bool bLowMode = false;
}
