/*
 * Tutorial carousel that a caller fills through InitTuto with panel prefabs. The panels are cloned
 * into a holder, spaced along x, and paged with the arrow handlers. Update measures elapsed time
 * with realtimeSinceStartup, which is not affected by Time.timeScale, so the slide still moves
 * while game time is slowed or stopped. OK fades the popup out; on completion the optional
 * callbackEnd runs before the window is removed from display 0.
 */
using UnityEngine;

public class TutorialPopup : Window 
{
    WindowID.ID oNextScreen;

    public UILabel m_Label_Instruction;
    public UILabel m_Label_Description;

    public GameObject m_TutoHolder;

    public UIButton m_LeftArrow;
    public UIButton m_RightArrow;

    /// <summary>
    /// Set only by InitTuto, which must run before the arrow handlers or SetText index into it.
    /// </summary>
    private TutorialPanel[]	m_TutoPanels;

    private int mCurrentActive;

    private int m_DistanceBetween = 1200;
    private int m_MoveSpeed = 2400;
    	
    private int m_WantedPos;

    private Vector3 m_ImagePos;

    /// <summary>
    /// Real time of the previous Update; zero means it has not been sampled yet.
    /// </summary>
    private float mTimeSinceStart;
    
    public m_CallbackEnd callbackEnd;

    public void InitTuto(TutorialPanel[]	_TutoPanels)
    {
        mCurrentActive = 0;
        m_LeftArrow.gameObject.SetActive(false);
        // With a single panel both arrows stay hidden, since there is nowhere to page.
        if (_TutoPanels.Length == 1)
            m_RightArrow.gameObject.SetActive(false);
        m_TutoPanels = _TutoPanels;
        LoadTuto();

        SetText();
    }
	// Update is called once per frame
	protected override void Update ()
    {
        base.Update();
        
        float _SpeedAjust = 0.0f;
    
        // Seeding on the first frame makes the first delta zero instead of the whole time since
        // startup.
        if (mTimeSinceStart == 0)
        {
            mTimeSinceStart = Time.realtimeSinceStartup;
        }

        // Example: if 0.02 real seconds passed, the holder moves 2400 * 0.02 = 48 units this
        // frame.
        _SpeedAjust = Time.realtimeSinceStartup - mTimeSinceStart;
        
        mTimeSinceStart = Time.realtimeSinceStartup;

        if (m_TutoHolder.transform.localPosition.x < m_WantedPos)
        {
            m_ImagePos = m_TutoHolder.transform.localPosition;
            m_ImagePos.x += m_MoveSpeed * _SpeedAjust;
            // Clamping stops the holder exactly on the target page rather than overshooting it.
            if (m_ImagePos.x > m_WantedPos)
                m_ImagePos.x = m_WantedPos;

            m_TutoHolder.transform.localPosition = m_ImagePos;
        }
        else if (m_TutoHolder.transform.localPosition.x > m_WantedPos)
        {
            m_ImagePos = m_TutoHolder.transform.localPosition;
            m_ImagePos.x -= m_MoveSpeed * _SpeedAjust;
            if (m_ImagePos.x < m_WantedPos)
                m_ImagePos.x = m_WantedPos;

            m_TutoHolder.transform.localPosition = m_ImagePos;
        }
    }

    void LoadTuto()
    {
        GameObject Panel = null;

        for (int cpt = 0; cpt < m_TutoPanels.Length; cpt++)
        {
            Panel = GameObject.Instantiate(m_TutoPanels[cpt].gameObject) as GameObject;
            Panel.transform.parent = m_TutoHolder.transform;
            // Panel cpt sits at x = 1200 * cpt; SetText moves the holder to -1200 * index to bring
            // the chosen panel to the origin.
            Panel.transform.localPosition = new Vector3(m_DistanceBetween * cpt, 0.0f, 0.0f);
            Panel.transform.localScale = Vector3.one;
        }
    }

    void SetText()
    {
        m_WantedPos = mCurrentActive * -m_DistanceBetween;

        m_Label_Instruction.text = Singleton<LocalizationManager>.Instance.GetString(m_TutoPanels[mCurrentActive].m_Label_Instruction);
       
        bool _bHaveContrioller = false;

        if (_bHaveContrioller == false)
            m_Label_Description.text = Singleton<LocalizationManager>.Instance.GetString(m_TutoPanels[mCurrentActive].m_Label_Description);
        else
            m_Label_Description.text = Singleton<LocalizationManager>.Instance.GetString(m_TutoPanels[mCurrentActive].m_Label_Description + "_PC");
    }
	
    public void ArrowLeft()
    {
        mCurrentActive = mCurrentActive - 1;

        // Reaching index 0 hides the left arrow and clamps the index; the right arrow is re-shown
        // because a later page exists.
        if (mCurrentActive <= 0)
        {
            m_LeftArrow.gameObject.SetActive(false);
            mCurrentActive = 0;
        }

        m_RightArrow.gameObject.SetActive(true);

        SetText();
    }

    public void ArrowRight()
    {
        mCurrentActive = mCurrentActive + 1;

        // Reaching the last index hides the right arrow and clamps the index there.
        if (mCurrentActive >= m_TutoPanels.Length-1)
        {   
            m_RightArrow.gameObject.SetActive(false);
            mCurrentActive = m_TutoPanels.Length-1;
        }

        m_LeftArrow.gameObject.SetActive(true);

        SetText();
    }

    public void OnClick_OK()
    {
        m_SM.SetState(StateMachine.State.FadeOut);
    }

    public void OnFadeInComplete()
    {
        m_SM.SetState(StateMachine.State.Update);
    }

    public void OnFadeOutComplete()
    {
        // The caller's callback runs before the window is removed.
        if (callbackEnd != null)
        {
            callbackEnd();
        }                       

        // Removal targets display index 0 explicitly.
        Singleton<WindowsManager>.Instance.RemoveWindow(WindowID.ID.TutorialPopup, 0);

    }

    public delegate void m_CallbackEnd();
}
