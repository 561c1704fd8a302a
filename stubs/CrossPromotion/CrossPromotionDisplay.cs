// Stand-in for the cross-promotion service, which is not to be had here: it has no campaigns, so nothing can
// show; a banner request reports failure and an interstitial request finishes at once.
using System;
using UnityEngine;

namespace KWCrossPromotion.CrossPromotion
{
    public class CrossPromotionDisplay
    {
        public bool CanShowCrossPromotionInterstitial()
        {
            return false;
        }

        public bool IsCrossPromotionCoolingDown()
        {
            return false;
        }

        public void ShowCrossPromotionInterstitial(Action onFinish, string location)
        {
            onFinish?.Invoke();
        }

        public void OtherInsterstitialShown()
        {
        }

        public bool CanShowCrossPromotionBanner()
        {
            return false;
        }

        public void ShowCrossPromotionBanner(Action onSuccess, Action onFailure)
        {
            onFailure();
        }

        public void BannerDestroy()
        {
        }

        public void TryShowCrossPromotionAmbient(Transform container)
        {
        }
    }
}
