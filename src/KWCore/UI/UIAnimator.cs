/*
 * Plays an Animator state on the same object. For a non-looping play it waits in a coroutine until
 * the state's normalized time reaches one, then calls back.
 */
using System;
using System.Collections;
using UnityEngine;

namespace KWCore.UI
{
    [RequireComponent(typeof(Animator))]
    public class UIAnimator : MonoBehaviour
    {
        /// <summary>
        /// Plays the state and, unless it loops, calls onComplete once the state has ended.
        /// </summary>
        public void PlayAnimation(string animationName, Action onComplete = null, float normalizedTime = 0f, bool loop = false)
        {
            Animator animator = GetComponent<Animator>();
            animator.Play(animationName, 0, normalizedTime);
            if (!loop)
            {
                StartCoroutine(WaitForEnd(animator, onComplete));
            }
        }

        private IEnumerator WaitForEnd(Animator animator, Action onComplete)
        {
            // The check runs each frame on whatever state is current, so if another state starts
            // first, that state's time decides when the callback fires.
            yield return new WaitWhile(() => animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
            onComplete?.Invoke();
        }
    }
}
