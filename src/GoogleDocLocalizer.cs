using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reads the strings sheet exported from the shared document: the resource Languages/Strings, a
/// tab-separated table with a header row "KEY" then one column per language code, and one row per
/// key. A language missing from the sheet reads English.
/// </summary>
public class GoogleDocLocalizer : StringLocalizer
{
    private string[] m_Languages = new string[0];
    private Dictionary<string, string[]> m_Rows = new Dictionary<string, string[]>();
    private int m_Column;

    public GoogleDocLocalizer()
    {
        TextAsset _Sheet = Resources.Load("Languages/Strings", typeof(TextAsset)) as TextAsset;
        if (_Sheet == null)
        {
            Debug.LogError("GoogleDocLocalizer : Languages/Strings is missing");
            return;
        }

        string[] _Lines = _Sheet.text.Replace("\r", "").Split('\n');
        string[] _Header = _Lines[0].Split('\t');
        m_Languages = new string[_Header.Length - 1];
        System.Array.Copy(_Header, 1, m_Languages, 0, m_Languages.Length);

        for (int i = 1; i < _Lines.Length; i++)
        {
            string[] _Cells = _Lines[i].Split('\t');
            if (_Cells[0] != string.Empty)
            {
                m_Rows[_Cells[0]] = _Cells;
            }
        }
    }

    public override string Get(string i_Key)
    {
        string[] _Cells;
        if (!m_Rows.TryGetValue(i_Key, out _Cells))
        {
            Debug.LogWarning("GoogleDocLocalizer : no string for key " + i_Key);
            return i_Key;
        }
        return (m_Column < _Cells.Length ? _Cells[m_Column] : string.Empty).UnescapeXML();
    }

    public override string[] GetAllLanguages()
    {
        return m_Languages;
    }

    public override void SwitchLanguage(LanguageCode i_Code)
    {
        int _Index = System.Array.IndexOf(m_Languages, i_Code.ToString());
        if (_Index < 0)
        {
            _Index = System.Array.IndexOf(m_Languages, LanguageCode.EN.ToString());
        }
        m_Column = _Index + 1;
    }
}
