using System.Collections;
using UnityEngine;

namespace KWCore
{
    /// <summary>
    /// Plays the game's sound effects through one AudioSource.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// The sound effects; the clips are blank placeholders named for their sounds.
        /// </summary>
        public class SoundList
        {
            public AudioClip Pompopom = new AudioClip { name = "Pompopom" };
            public AudioClip ButtonNegative = new AudioClip { name = "ButtonNegative" };
            public AudioClip ButtonPositive = new AudioClip { name = "ButtonPositive" };
            public AudioClip Gems = new AudioClip { name = "Gems" };
        }

        private AudioSource m_source;

        public SoundList AudioSoundList { get; } = new SoundList();

        private void Awake()
        {
            m_source = gameObject.AddComponent<AudioSource>();
        }

        /// <summary>
        /// Plays the clip after delay seconds. A one-shot plays over the sound already playing; otherwise the
        /// clip replaces it.
        /// </summary>
        public void PlaySFX(AudioClip clip, float delay = 0f, bool oneShot = false)
        {
            StartCoroutine(Play(clip, delay, oneShot));
        }

        public void PlayOneShotSFX(AudioClip clip)
        {
            PlaySFX(clip, 0f, true);
        }

        private IEnumerator Play(AudioClip clip, float delay, bool oneShot)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            if (oneShot)
            {
                m_source.PlayOneShot(clip);
            }
            else
            {
                m_source.clip = clip;
                m_source.Play();
            }
        }
    }
}
