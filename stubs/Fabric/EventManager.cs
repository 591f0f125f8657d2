// Stand-in for the Fabric audio middleware (Fabric is not here, and no sound device is needed):
// it prints one line per audio event and keeps what is playing.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public enum EventAction
    {
        PlaySound,
        StopSound
    }

    public class EventManager
    {
        static EventManager s_Instance;
        List<string> m_Playing = new List<string>();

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

        /// <summary>Plays or stops an event, 2D when parent is null, with the volume, mute and low-pass its group has now.</summary>
        public void PostEvent(string eventName, EventAction action, GameObject parent, float volume, bool muted, bool lowPass)
        {
            string source = parent == null ? "2D" : parent.name;
            string key = eventName + "@" + source;
            if (action == EventAction.PlaySound)
            {
                m_Playing.Add(key);
            }
            else
            {
                m_Playing.RemoveAll(k => k == key || (parent == null && k.StartsWith(eventName + "@")));
            }
            EngineHost.Log.WriteLine("[Fabric] " + (action == EventAction.PlaySound ? "play " : "stop ") + eventName + " " + source + " volume " + volume.ToString("0.##") + (muted ? " muted" : "") + (lowPass ? " low-pass" : ""));
        }

        public List<string> GetPlayingEvents()
        {
            List<string> names = new List<string>();
            foreach (string k in m_Playing)
            {
                string n = k.Substring(0, k.IndexOf('@'));
                if (!names.Contains(n))
                {
                    names.Add(n);
                }
            }
            return names;
        }

        public bool IsPlaying(string eventName)
        {
            return m_Playing.Exists(k => k.StartsWith(eventName + "@"));
        }
    }
}
