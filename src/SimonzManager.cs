/*
 * Runs a memory mini game for an Enchantable target. StartSimonz sets up the gems and the first
 * sequence, Update plays the sequence back one gem per interval, and PressGem checks the presses
 * against it. bShowing and bWaitInput are never both true, so presses during playback are ignored.
 * Each completed round appends gems to the same list and restarts playback, and Close ends the
 * game on a win or a wrong press.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The repeat-the-sequence mini game on the Hud. The sequence is shown one gem at a time, then the
/// player presses it back; each right round adds gems, and after repeat + 1 rounds the creature is
/// enchanted. A wrong gem fails it.
/// </summary>
public class SimonzManager : Singleton<SimonzManager>
{
    public GameObject oPanel;
    public UIButton[] m_GemButtons;
    public UISprite m_ShownGem;

    /// <summary>
    /// Indexed by gem number, so a gem plays the same sound in playback and when pressed.
    /// </summary>
    private static readonly FabricManagerID.SoundEvent[] m_GemSounds =
    {
        FabricManagerID.SoundEvent.mi_pmp_mg_gem01,
        FabricManagerID.SoundEvent.mi_pmp_mg_gem02,
        FabricManagerID.SoundEvent.mi_pmp_mg_gem03,
        FabricManagerID.SoundEvent.mi_pmp_mg_gem04,
        FabricManagerID.SoundEvent.mi_pmp_mg_gem05
    };

    private Enchantable m_Target;
    private int m_Gems;
    private float m_Time;
    private int m_Repeat;
    private int m_RepeatAdd;
    private int m_Round;
    private List<int> m_Sequence = new List<int>();
    private int m_ShowIndex;
    private int m_InputIndex;
    private float m_Timer;
    private bool bShowing;
    private bool bWaitInput;

    void Start()
    {
        oPanel.SetActive(false);
    }

    public void StartSimonz(Enchantable i_Target, int i_NeededCrystal, int i_SequenceLenght, float i_SequenceTime, int i_SequenceRepeat, int i_SequenceRepeatAdd)
    {
        m_Target = i_Target;
        // Gem numbers run from 0 to m_Gems - 1, and only that many buttons stay visible. For
        // example, 0 needed crystals gives 1 gem, and 8 gives the button count.
        m_Gems = Mathf.Clamp(i_NeededCrystal, 1, m_GemButtons.Length);
        m_Time = i_SequenceTime;
        m_Repeat = i_SequenceRepeat;
        m_RepeatAdd = i_SequenceRepeatAdd;
        m_Round = 0;
        m_Sequence.Clear();

        oPanel.SetActive(true);
        for (int i = 0; i < m_GemButtons.Length; i++)
        {
            m_GemButtons[i].gameObject.SetActive(i < m_Gems);
        }

        Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmp_mg_in);
        Singleton<FabricManager>.Instance.PlayStinger(FabricManagerID.SoundEvent.stng_pmp_mg_start);
        AddGems(i_SequenceLenght);
    }

    private void AddGems(int i_Count)
    {
        for (int i = 0; i < i_Count; i++)
        {
            // The integer Random.Range excludes its maximum, so each new gem is a visible button.
            // Earlier gems are kept, so each round repeats the previous sequence plus the new
            // gems.
            m_Sequence.Add(Random.Range(0, m_Gems));
        }
        m_ShowIndex = 0;
        m_InputIndex = 0;
        // A zero timer makes the next Update show the first gem at once.
        m_Timer = 0f;
        bShowing = true;
        bWaitInput = false;
    }

    void Update()
    {
        if (!bShowing)
        {
            return;
        }

        m_Timer -= Time.deltaTime;
        if (m_Timer > 0f)
        {
            return;
        }

        if (m_ShowIndex < m_Sequence.Count)
        {
            int _Gem = m_Sequence[m_ShowIndex];
            m_ShownGem.spriteName = "gem" + (_Gem + 1);
            Singleton<FabricManager>.Instance.PlaySFX_2D(m_GemSounds[_Gem]);
            m_ShowIndex++;
            // Each gem stays shown for m_Time seconds, and after the last one the same wait passes
            // before input opens.
            m_Timer = m_Time;
        }
        else
        {
            m_ShownGem.spriteName = string.Empty;
            bShowing = false;
            bWaitInput = true;
        }
    }

    public void OnClick_Gem1() { PressGem(0); }
    public void OnClick_Gem2() { PressGem(1); }
    public void OnClick_Gem3() { PressGem(2); }
    public void OnClick_Gem4() { PressGem(3); }
    public void OnClick_Gem5() { PressGem(4); }

    public void PressGem(int i_Gem)
    {
        if (!bWaitInput)
        {
            return;
        }

        Singleton<FabricManager>.Instance.PlaySFX_2D(m_GemSounds[i_Gem]);
        if (m_Sequence[m_InputIndex] != i_Gem)
        {
            Close(FabricManagerID.SoundEvent.stng_pmp_mg_fail);
            m_Target.EnchantingFailed();
            return;
        }

        m_InputIndex++;
        if (m_InputIndex < m_Sequence.Count)
        {
            return;
        }

        m_Round++;
        // m_Round counts completed rounds from 0, so a win needs m_Repeat + 1 of them. With length
        // 3, repeat 2 and add 1, the rounds are 3, 4 and 5 gems long, and the third correct round
        // wins.
        if (m_Round > m_Repeat)
        {
            Close(FabricManagerID.SoundEvent.stng_pmp_mg_win);
            m_Target.EnchantingComplete();
            return;
        }

        if (m_Target.bIsMasterEnchantement)
        {
            m_Target.SequenceFeedback(m_Round);
        }
        // Offsets from stng_pmp_mg_seq01 with a cap. Round 1 plays seq01 itself, and round 5 and
        // later all play the member four after it.
        Singleton<FabricManager>.Instance.PlayStinger(FabricManagerID.SoundEvent.stng_pmp_mg_seq01 + (m_Round > 5 ? 5 : m_Round) - 1);
        AddGems(m_RepeatAdd);
    }

    private void Close(FabricManagerID.SoundEvent i_Stinger)
    {
        // The sequence is left in place and is only cleared by the next StartSimonz.
        bShowing = false;
        bWaitInput = false;
        oPanel.SetActive(false);
        Singleton<FabricManager>.Instance.PlayStinger(i_Stinger);
        Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmp_mg_out);
    }
}
