// Stand-in for the Unity engine (UnityEngine), which is not rebuilt here: the built-in components and assets
// the game uses, with no renderer. Animation clips are blank placeholders of no length; audio is written to
// the log; the Android bridge reaches the Android-side stand-in in stubs/Android by class name.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
        }
    }

    public class ParticleSystem : Component
    {
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;

        public float normalizedTime { get; internal set; }

        public bool IsName(string name)
        {
            return m_name == name;
        }
    }

    /// <summary>
    /// Every clip is blank and of no length, so a state has ended by the next frame.
    /// </summary>
    public class Animator : Behaviour
    {
        private AnimatorStateInfo m_state;
        private int m_playedFrame;

        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            m_state = new AnimatorStateInfo { m_name = stateName, normalizedTime = normalizedTime };
            m_playedFrame = Time.frameCount;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo state = m_state;
            if (Time.frameCount > m_playedFrame)
            {
                state.normalizedTime = 1f;
            }
            return state;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public void Play()
        {
            Debug.Log("[audio] " + clip.name);
        }

        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("[audio] " + clip.name);
        }
    }

    /// <summary>
    /// A Java object on the Android side: calls reach the C# class of the same full name in stubs/Android.
    /// </summary>
    public class AndroidJavaObject
    {
        private readonly object m_target;
        private readonly Type m_type;

        internal AndroidJavaObject(object target, Type type)
        {
            m_target = target;
            m_type = type;
        }

        public void Call(string methodName, params object[] args)
        {
            m_type.GetMethod(methodName).Invoke(m_target, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            object value = m_type.GetField(fieldName).GetValue(null);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value, value.GetType()) : (T)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(null, typeof(AndroidJavaClass).Assembly.GetTypes().First(t => t.FullName == className))
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Image : Behaviour
    {
    }

    public class RawImage : Behaviour
    {
        public Texture texture { get; set; }
    }
}

namespace UnityEngine.Networking
{
    public static class UnityWebRequest
    {
        /// <summary>
        /// Escapes for a URL, with spaces as '+'.
        /// </summary>
        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }
}
