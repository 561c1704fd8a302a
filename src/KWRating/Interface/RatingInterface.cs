using KWRating.Rating;
using KWRating.UI;
using UnityEngine;
using UnityEngine.UI;

namespace KWRating.Interface
{
    /// <summary>
    /// Manager for the rating systems state, configuration and operation.
    /// </summary>
    public class RatingInterface : MonoBehaviour, RatingsManager.IDelegate
    {
        [SerializeField] private GameObject m_prefabRatingPopUp = default(GameObject);


        /// <summary>
        /// Returns the inspector-assigned prefab, or null if the field was left empty.
        /// </summary>
        public GameObject GetRatingPrefabObject()
        {
            return m_prefabRatingPopUp;
        }
    }
}
