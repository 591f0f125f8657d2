using UnityEngine;

/// <summary>
/// Posts the game's sound events to Fabric. Each event has a type from its name (mus_ and stng_
/// are music, UI_ is sfx_in, the rest sfx) with its own mute and volume; the low-pass filter
/// muffles the music. A change applies to the type's playing events at once and to its next ones.
/// </summary>
public class FabricManager : Singleton<FabricManager>
{
    public enum SoundType
    {
        music,
        sfx,
        sfx_in
    }

    public bool[] m_TypeMute = new bool[3];
    private float[] m_TypeVolume = { 1f, 1f, 1f };
    private bool m_MusicLowPass;
    private FabricManagerID.SoundEvent m_CurrentMusic = FabricManagerID.SoundEvent.NONE;

    private static SoundType GetSoundType(FabricManagerID.SoundEvent i_Event)
    {
        string _Name = i_Event.ToString();
        if (_Name.StartsWith("mus_") || _Name.StartsWith("stng_"))
        {
            return SoundType.music;
        }
        return _Name.StartsWith("UI_") ? SoundType.sfx_in : SoundType.sfx;
    }

    private void Post(FabricManagerID.SoundEvent i_Event, Fabric.EventAction i_Action, GameObject i_Parent)
    {
        int _Type = (int)GetSoundType(i_Event);
        Fabric.EventManager.Instance.PostEvent(i_Event.ToString(), i_Action, i_Parent, m_TypeVolume[_Type], m_TypeMute[_Type], _Type == (int)SoundType.music && m_MusicLowPass);
    }

    public void MuteByType(SoundType i_Type, bool i_Mute)
    {
        m_TypeMute[(int)i_Type] = i_Mute;
        Debug.Log("[Fabric] " + i_Type + (i_Mute ? " muted" : " unmuted"));
        PostToPlaying(i_Type, Fabric.EventAction.SetState);
    }

    /// <summary>
    /// i_Fade asks for a gradual change; the stand-in sets the volume at once either way.
    /// </summary>
    public void AjustVolumeByType(SoundType i_Type, float i_Volume, bool i_Fade)
    {
        m_TypeVolume[(int)i_Type] = i_Volume;
        Debug.Log("[Fabric] " + i_Type + " volume " + i_Volume + (i_Fade ? " (fade)" : ""));
        PostToPlaying(i_Type, Fabric.EventAction.SetState);
    }

    public void EnableMusicLowPassFilter(bool i_Enable)
    {
        m_MusicLowPass = i_Enable;
        Debug.Log("[Fabric] music low-pass " + (i_Enable ? "on" : "off"));
        PostToPlaying(SoundType.music, Fabric.EventAction.SetState);
    }

    public void StopSoundType(SoundType i_Type)
    {
        PostToPlaying(i_Type, Fabric.EventAction.StopSound);
    }

    private void PostToPlaying(SoundType i_Type, Fabric.EventAction i_Action)
    {
        foreach (string _Name in Fabric.EventManager.Instance.GetPlayingEvents())
        {
            FabricManagerID.SoundEvent _Event = (FabricManagerID.SoundEvent)System.Enum.Parse(typeof(FabricManagerID.SoundEvent), _Name);
            if (GetSoundType(_Event) == i_Type)
            {
                Post(_Event, i_Action, null);
            }
        }
    }

    public void PlayStinger(FabricManagerID.SoundEvent i_Event)
    {
        Post(i_Event, Fabric.EventAction.PlaySound, null);
    }

    /// <summary>
    /// The music playing before is stopped first, unless i_KeepCurrent is set.
    /// </summary>
    public void PlayMusic(FabricManagerID.SoundEvent i_Event, bool i_KeepCurrent)
    {
        if (!i_KeepCurrent && m_CurrentMusic != FabricManagerID.SoundEvent.NONE)
        {
            Post(m_CurrentMusic, Fabric.EventAction.StopSound, null);
        }
        m_CurrentMusic = i_Event;
        Post(i_Event, Fabric.EventAction.PlaySound, null);
    }

    public void PlaySFX_2D(FabricManagerID.SoundEvent i_Event)
    {
        Post(i_Event, Fabric.EventAction.PlaySound, null);
    }

    public void StopSFX_2D(FabricManagerID.SoundEvent i_Event)
    {
        Post(i_Event, Fabric.EventAction.StopSound, null);
    }

    public void PlaySFX_3D(FabricManagerID.SoundEvent i_Event, GameObject i_Parent)
    {
        Post(i_Event, Fabric.EventAction.PlaySound, i_Parent);
    }

    public void StopSFX_3D(FabricManagerID.SoundEvent i_Event, GameObject i_Parent)
    {
        Post(i_Event, Fabric.EventAction.StopSound, i_Parent);
    }
}
