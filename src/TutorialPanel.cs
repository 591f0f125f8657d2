/*
 * Data for one tutorial page; the help and tutorial popups clone it and look up its two label
 * keys.
 */
using UnityEngine;

public class TutorialPanel : MonoBehaviour
{
    public string m_Label_Instruction;
    public string m_Label_Description;
    public UISprite m_Sprite;
    public int m_tutoNum;

    public bool bHavePCText;

    public bool bHavePCVersion = true;

	void Awake ()
    {
    }
}
