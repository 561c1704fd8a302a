/*
 * A MonoBehaviour base whose OnDestroy subclasses can override and extend.
 */
using UnityEngine;

namespace KWCore
{
    public class BaseBehaviour : MonoBehaviour
    {
        protected virtual void OnDestroy()
        {
        }
    }
}
