using System.IO;

/// <summary>
/// A manager's save callbacks, kept by SaveGameManager under the manager's id.
/// </summary>
public class RegisteredGameData
{
    public delegate void Load(BinaryReader i_Reader);
    public delegate void Save(BinaryWriter i_Writer);
    public delegate void Reset();

    public string managerId;
    public Load m_Load;
    public Save m_Save;
    public Reset m_Reset;

    public RegisteredGameData(string i_Id, Load i_Load, Save i_Save, Reset i_Reset)
    {
        managerId = i_Id;
        m_Load = i_Load;
        m_Save = i_Save;
        m_Reset = i_Reset;
    }
}
