using System;
using System.Collections;
using System.Collections.Generic;
using KWCore;
using KWCore.UI;
using KWCore.Utils;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace KWRating.UI
{
    public class RatePopUp : PopUpBase
    {
        private const string TEXT_TITLE = "RatingWidget.Title";
        private const string TEXT_GAMENAME = "Generic.GameName";
        private const string TEXT_PLEASERATE = "RatingWidget.PleaseRate";
        private const string TEXT_FEEDBACK = "RatingWidget.Feedback";
        private const string ANIM_FILLEDIN = "FilledIn";
        private const string ANIM_FILLEDLOOP = "FilledLoop";
        private const string PRIZE_CATEGORY = "beat";
        private const string RATING_LOW = "RatingWidget.Low";
        private const string RATING_HIGH = "RatingWidget.HighPrize";
        private const string RATING_THANKS = "RatingWidget.Thanks";
        private const string RATING_DISMISS = "RatingWidget.Dismiss";
        
        protected const string TEXT_RATE = "RatingWidget.Rate";
        protected const string ANIM_EMPTY = "Empty";
        protected const float STAR_DELAY = 0.1f;
        protected const float SHOW_BUTTON_DELAY = 1.5f;

        [SerializeField] protected Animator[] m_stars;
        [SerializeField] protected Text m_title;
        [SerializeField] protected Text m_content;
        [SerializeField] protected Text m_buttonText;
        [SerializeField] protected Button m_button;
        [SerializeField] protected Button m_closeButton;
        [SerializeField] private GameObject m_lockInputLayer = default(GameObject);

        protected int m_rating;
        protected bool m_rated;
        protected Coroutine m_showButtonsCoroutine;
        private bool m_leftFeedback;


        /// <summary>
        /// Hide the RatePopUp, hopefully to show it again later.
        /// </summary>
        protected void Start()
        {
            // Closing on Start means the pop-up starts hidden as soon as it is created.
            Close();
        }


        /// <summary>
        /// Star button with the given number clicked.
        /// </summary>
        /// <param name="number">Index of the button pressed, counts from 1.</param>
        public void OnStarPressed(int number)
        {
        }

        /// <summary>
        /// Coroutine for the star with the given index.
        /// </summary>
        /// <param name="starIndex">Index of the star, counts from 0.</param>
        /// <param name="delay">Time to wait before animating this star.</param>
        /// <returns></returns>
        protected IEnumerator ShowStarCoroutine(int starIndex, float delay)
        {
            yield break;
        }
        
        /// <summary>
        /// Coroutine for the submit and dismiss buttons.
        /// </summary>
        protected IEnumerator ShowButtonsCoroutine()
        {
            yield break;
        }


        /// <summary>
        /// User has chosen to close the widget. Close the widget.
        /// </summary>
        public void OnNotNowPressed()
        {
            Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.ButtonNegative);
            
            Close();
        }

        protected void RewardScreenClose()
        {
            // Pops whatever screen is on top of the ScreenManager stack, not necessarily this one.
            MonoSingleton<ScreenManager>.Instance.PopScreen();
        }
        
        /// <summary>
        /// User has chosen to submit their vote.
        /// </summary>
        public void OnConfirmPressed()
        {
        }
        private void OpenReviewPage()
        {
            Application.OpenURL(AppStoreURL());
            // The flag is set after OpenURL so that the pause caused by leaving the app is
            // recognised below.
            m_leftFeedback = true;
        }

        private string AppStoreURL()
        {
            return null;
        }


        private void OnApplicationPause(bool paused)
        {
            // Only pauses after the review page was opened close the pop-up; other pauses leave it
            // up. Unity calls this on both pause and resume, so the first call after the flag is
            // set closes it. The input lock is removed before Close so it is not left blocking the
            // screen.
            if (m_leftFeedback)
            {
                RemoveLockInputLayer();
                Close();
            }
        }


        public static void LeaveFeedback()
        {
        }

        private static string EscapeURL(string url)
        {
            // EscapeURL writes spaces as '+', so these are swapped for %20. For example "a b"
            // becomes "a+b" and then "a%20b". A literal '+' was already escaped as %2B, so it is
            // left alone.
            return UnityWebRequest.EscapeURL(url).Replace("+", "%20");
        }

        private void CreateLockInputLayer()
        {
            // Blocks input while active; RemoveLockInputLayer must be called to release it.
            m_lockInputLayer.SetActive(true);
        }
        private void RemoveLockInputLayer()
        {
            m_lockInputLayer.SetActive(false);
        }
    }
}
