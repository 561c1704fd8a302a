/*
 * A subscription pop-up, shown through PopUpBase.ShowPopup by its prefab path.
 */
using KWCore.UI;

namespace KWMarket.UI
{
    public class SubscriptionPopUp : PopUpBase
    {
        public const string PREFAB_NAME = "Prefabs/Popups/SubscriptionPopUp";
    }
}
