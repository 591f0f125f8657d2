// Stand-in for the Fabric audio middleware (Fabric is not here, and no sound device is needed):
// it prints one line per audio event and keeps what is playing, each with its volume, mute and low-pass.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public enum EventAction
    {
        PlaySound,
        StopSound,
        SetState
    }

    public class EventManager
    {
        class PlayingEvent
        {
            public string name;
            public string source;
            public float volume;
            public bool muted;
            public bool lowPass;
        }

        static EventManager s_Instance;
        List<PlayingEvent> m_Playing = new List<PlayingEvent>();

        public static EventManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new EventManager();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// Plays or stops an event, 2D when parent is null, with the volume, mute and low-pass its group has now.
        /// SetState gives them to the event's playing instances (all of them when parent is null), one line per instance that changes.
        /// </summary>
        public void PostEvent(string eventName, EventAction action, GameObject parent, float volume, bool muted, bool lowPass)
        {
            string source = parent == null ? "2D" : parent.name;
            string state = " volume " + volume.ToString("0.##") + (muted ? " muted" : "") + (lowPass ? " low-pass" : "");
            if (action == EventAction.SetState)
            {
                foreach (PlayingEvent p in m_Playing)
                {
                    if (p.name == eventName && (parent == null || p.source == source) && (p.volume != volume || p.muted != muted || p.lowPass != lowPass))
                    {
                        p.volume = volume;
                        p.muted = muted;
                        p.lowPass = lowPass;
                        EngineHost.Log.WriteLine("[Fabric] set " + eventName + " " + p.source + state);
                    }
                }
                return;
            }
            if (action == EventAction.PlaySound)
            {
                m_Playing.Add(new PlayingEvent { name = eventName, source = source, volume = volume, muted = muted, lowPass = lowPass });
            }
            else
            {
                m_Playing.RemoveAll(p => p.name == eventName && (parent == null || p.source == source));
            }
            EngineHost.Log.WriteLine("[Fabric] " + (action == EventAction.PlaySound ? "play " : "stop ") + eventName + " " + source + state);
        }

        public List<string> GetPlayingEvents()
        {
            List<string> names = new List<string>();
            foreach (PlayingEvent p in m_Playing)
            {
                if (!names.Contains(p.name))
                {
                    names.Add(p.name);
                }
            }
            return names;
        }

        public bool IsPlaying(string eventName)
        {
            return m_Playing.Exists(p => p.name == eventName);
        }
    }
}
