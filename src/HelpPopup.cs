/*
 * Shows a paged help carousel. Start clones each panel prefab into a holder, spaced evenly along
 * x. The arrow handlers move the page index, and SetText turns that index into a target x and
 * refreshes the labels. Update slides the holder toward that target at a fixed speed and clamps it
 * so it stops exactly on the page. OK starts the fade-out, and when it completes the popup pops
 * itself and pushes oNextScreen only if it is not None.
 */
using UnityEngine;

public class HelpPopup : Window
{
    public UILabel m_Label_Instruction;
    public UILabel m_Label_Description;
    public UILabel m_Label_Pages;
    public UIButton m_LeftArrow;
    public UIButton m_RightArrow;

    public GameObject m_TutoHolder;
    public TutorialPanel[] m_TutoPanels;

    private int mCurrentActive;

    /// <summary>
    /// Horizontal spacing between cloned panels, in local units; the scroll speed below is in units
    /// per second.
    /// </summary>
    private int m_DistanceBetween = 1200;
    private int m_MoveSpeed = 2400;

    private int m_WantedPos;
    private Vector3 m_ImagePos;

    WindowID.ID oNextScreen = WindowID.ID.None;
    
	// Use this for initialization

    protected override void Start()
    {
        base.Start();

        // The carousel opens on page 0, where there is no previous page to go back to.
        m_LeftArrow.gameObject.SetActive(false);
        mCurrentActive = 0;

        LoadTuto();

        SetText();
    }
	// Update is called once per frame
	
    protected override void Update()
    {
        base.Update();

        // Example: going from page 0 to page 1 sets the target to -1200, and at 2400 units per
        // second the slide takes about half a second.
        if (m_TutoHolder.transform.localPosition.x < m_WantedPos)
        {
            m_ImagePos = m_TutoHolder.transform.localPosition;
            m_ImagePos.x += m_MoveSpeed * Time.deltaTime;
            // Clamping stops the holder exactly on the target instead of overshooting and flipping
            // direction on the next frame.
            if (m_ImagePos.x > m_WantedPos)
                m_ImagePos.x = m_WantedPos;
            m_TutoHolder.transform.localPosition = m_ImagePos;
        }
        else if (m_TutoHolder.transform.localPosition.x > m_WantedPos)
        {
            m_ImagePos = m_TutoHolder.transform.localPosition;
            m_ImagePos.x -= m_MoveSpeed * Time.deltaTime;
            if (m_ImagePos.x < m_WantedPos)
                m_ImagePos.x = m_WantedPos;
            m_TutoHolder.transform.localPosition = m_ImagePos;
        }
    }

    private void LoadTuto()
    {
        GameObject Panel = null;

        for (int cpt = 0; cpt < m_TutoPanels.Length; cpt++)
        {
            Panel = GameObject.Instantiate(m_TutoPanels[cpt].gameObject) as GameObject;
            Panel.transform.parent = m_TutoHolder.transform;
            // Panel cpt sits at x = 1200 * cpt, so moving the holder to -1200 * index brings that
            // panel to the holder's origin.
            Panel.transform.localPosition = new Vector3(m_DistanceBetween * cpt, 0.0f, 0.0f);
            Panel.transform.localScale = Vector3.one;
        }
    }

    private void SetText()
    {
        m_WantedPos = mCurrentActive * -m_DistanceBetween;

        m_Label_Instruction.text = Singleton<LocalizationManager>.Instance.GetString(m_TutoPanels[mCurrentActive].m_Label_Instruction);

        bool _bHaveContrioller = false;

        if (_bHaveContrioller == false)
            m_Label_Description.text = Singleton<LocalizationManager>.Instance.GetString(m_TutoPanels[mCurrentActive].m_Label_Description);
        else
            m_Label_Description.text = Singleton<LocalizationManager>.Instance.GetString(m_TutoPanels[mCurrentActive].m_Label_Description + "_PC");
        // The label is one-based: index 2 of 5 panels shows "3 / 5".
        m_Label_Pages.text = (mCurrentActive + 1).ToString() + " / " + m_TutoPanels.Length.ToString();
    }
	
    public void ArrowLeft()
    {
        mCurrentActive = mCurrentActive - 1;

        // Stepping back to or below 0 clamps the index at 0 and hides the left arrow; the right
        // arrow is shown because a later page now exists.
        if (mCurrentActive <= 0)
        {
            mCurrentActive = 0;
            m_LeftArrow.gameObject.SetActive(false);
        }
        m_RightArrow.gameObject.SetActive(true);

        SetText();
    }

    public void ArrowRight()
    {
        mCurrentActive = mCurrentActive + 1;

        // Example: with 3 panels, moving from index 1 to 2 reaches the last index and hides the
        // right arrow.
        if (mCurrentActive >= m_TutoPanels.Length-1)
        {
            mCurrentActive = m_TutoPanels.Length - 1;
            m_RightArrow.gameObject.SetActive(false);
        }

        m_LeftArrow.gameObject.SetActive(true);

        SetText();
    }

    public void OnClick_OK()
    {
        // Closing is left to the window's FadeOut state; the follow-up work happens in
        // OnFadeOutComplete.
        m_SM.SetState(StateMachine.State.FadeOut);
    }

    public void OnFadeInComplete()
    {
        m_SM.SetState(StateMachine.State.Update);
    }

    public void OnFadeOutComplete()
    {
        // The popup is removed before any follow-up window is pushed onto the same display.
        PopSelf();

        if (oNextScreen != WindowID.ID.None)
        {
            Singleton<WindowsManager>.Instance.PushWindow(oNextScreen, 0, null, "Windows", GetDisplayIndex());
        }
        else
        {
            Debug.Log("OptionPopup : oNextScreen is null");
        }
    }
}
