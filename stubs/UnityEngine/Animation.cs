// Stand-in for Unity's animation and art types (Unity is not here; art is blank): legacy
// Animation with named clips and lengths, Animator with parameters and a state per hash whose
// length and follow-on state the prefabs set, and empty renderer, mesh, texture and text types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    [Serializable]
    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        public float time;
        public AnimationClip clip;
        internal bool m_Playing;
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();
        string m_Default;

        /// <summary>Adds a blank clip; the first one added is the default clip.</summary>
        public void AddClip(string clipName, float length)
        {
            m_States.Add(new AnimationState { name = clipName, clip = new AnimationClip { name = clipName, length = length } });
            if (m_Default == null)
            {
                m_Default = clipName;
            }
        }

        public AnimationClip clip
        {
            get
            {
                AnimationState state = this[m_Default];
                return state == null ? null : state.clip;
            }
        }

        public AnimationState this[string clipName]
        {
            get { return m_States.Find(s => s.name == clipName); }
        }

        public bool Play()
        {
            return m_Default != null && Play(m_Default);
        }

        /// <summary>
        /// Playing a clip name that was never added creates a one-second clip under that name and
        /// returns true in this stub, whereas Unity logs that the animation state could not be
        /// found and returns false.
        /// </summary>
        public bool Play(string clipName)
        {
            if (this[clipName] == null)
            {
                AddClip(clipName, 1f);
            }
            foreach (AnimationState s in m_States)
            {
                s.m_Playing = s.name == clipName;
                s.time = 0f;
            }
            return true;
        }

        public bool IsPlaying(string clipName)
        {
            return m_States.Exists(s => s.m_Playing && s.name == clipName);
        }

        internal void Step(float dt)
        {
            foreach (AnimationState s in m_States)
            {
                if (s.m_Playing)
                {
                    s.time += dt * s.speed;
                    s.m_Playing = s.time < s.clip.length;
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_States.GetEnumerator();
        }
    }

    public struct AnimatorStateInfo
    {
        public int nameHash;
        public float normalizedTime;
        public float length;
    }

    public class Animator : Behaviour
    {
        [Serializable]
        internal class StateData
        {
            public int m_Hash;
            public float m_Length;
            public int m_Next;
            public bool m_HasNext;
        }

        public float speed = 1f;
        List<StateData> m_States = new List<StateData>();
        List<string> m_ParamNames = new List<string>();
        List<float> m_ParamValues = new List<float>();
        int m_Current;
        float m_Time;

        /// <summary>Controller data (art content): a state's length and the state it plays when its clip ends.</summary>
        public void AddState(string stateName, float length, string next = null)
        {
            m_States.Add(new StateData { m_Hash = StringToHash(stateName), m_Length = length, m_HasNext = next != null, m_Next = next == null ? 0 : StringToHash(next) });
        }

        StateData Current
        {
            // A hash with no added state plays as a one-second state with no follow-on here,
            // whereas Unity warns that the state could not be found and keeps its current state.
            get { return m_States.Find(s => s.m_Hash == m_Current) ?? new StateData { m_Hash = m_Current, m_Length = 1f }; }
        }

        public void Play(int stateNameHash)
        {
            m_Current = stateNameHash;
            m_Time = 0f;
        }

        /// <summary>
        /// The layer index is ignored in this stub, so every layer reports the one current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            StateData s = Current;
            return new AnimatorStateInfo { nameHash = s.m_Hash, normalizedTime = m_Time, length = s.m_Length };
        }

        internal void Step(float dt)
        {
            StateData s = Current;
            if (m_Time >= 1f && s.m_HasNext)
            {
                Play(s.m_Next);
                s = Current;
            }
            m_Time += dt * speed / s.m_Length;
        }

        /// <summary>
        /// Any parameter name is accepted and stored here, and stored values never drive state
        /// changes, whereas Unity warns when the parameter does not exist and uses parameters for
        /// transitions.
        /// </summary>
        void SetParam(string paramName, float value)
        {
            int i = m_ParamNames.IndexOf(paramName);
            if (i < 0)
            {
                m_ParamNames.Add(paramName);
                m_ParamValues.Add(value);
            }
            else
            {
                m_ParamValues[i] = value;
            }
        }

        public void SetFloat(string paramName, float value) { SetParam(paramName, value); }
        public void SetBool(string paramName, bool value) { SetParam(paramName, value ? 1f : 0f); }

        /// <summary>CRC-32 of the name, as Unity hashes its animator states.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (int)~crc;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
    }

    public class GUITexture : Behaviour
    {
        public Texture texture;
    }
}
