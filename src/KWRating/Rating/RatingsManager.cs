/*
 * Keeps the IDelegate passed to Initialise, through which the rating pop-up prefab can be fetched.
 */
using UnityEngine;

namespace KWRating.Rating
{
    public class RatingsManager
    {
        public interface IDelegate
        {
            GameObject GetRatingPrefabObject();
        }
        
        private IDelegate m_delegate;
        
        
        /// <summary>
        /// A later call replaces the stored delegate.
        /// </summary>
        public void Initialise(IDelegate del)
        {
            m_delegate = del;
        }

        public void TryShowRatingsPopUp()
        {
        }
    }
}
