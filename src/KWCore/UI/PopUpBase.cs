using UnityEngine;

namespace KWCore.UI
{
    public class PopUpBase : MonoBehaviour
    {
        /// <summary>
        /// Builds the pop-up of the prefab, under the parent when one is given.
        /// </summary>
        public static T ShowPopup<T>(string prefabPath, Transform parent = null) where T : PopUpBase
        {
            return Instantiate(Resources.Load<GameObject>(prefabPath), parent).GetComponent<T>();
        }

        public void Close()
        {
            Destroy(gameObject);
        }
    }
}
