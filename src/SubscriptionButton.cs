/*
 * Shows the VIP button only while subscriptions are enabled in game settings and the user is not
 * subscribed. It rechecks on Awake and whenever products are fetched or purchased. Pressing it
 * asks the market for the subscription pop-up, and logs an analytics event tagged with the
 * configured location only when that call reports the pop-up shown.
 */
using KWCore;
using KWCore.UI;
using KWCore.Utils;
using KWGameSettings.GameSettings;
using KWMarket;
using Events = KWMarket.Events;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionButton : BaseBehaviour
{
    [SerializeField] private string m_location;
    [SerializeField] private GameObject m_vipButton;

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // Subscribed before the first check so that later market updates refresh the button.
        Events.MarketEvents.ProductPurchased += CheckSubscription;
        Events.MarketEvents.ProductsFetched += CheckSubscription;

        CheckSubscription();
    }

    /// <summary>
    /// Destroy
    /// </summary>   
    protected override void OnDestroy()
    {
        Events.MarketEvents.ProductPurchased -= CheckSubscription;
        Events.MarketEvents.ProductsFetched -= CheckSubscription;
    }

    /// <summary>
    /// Called when the subscription status has changed
    /// </summary>
    private void CheckSubscription()
    {
        // With no button assigned, the check does nothing.
        if (m_vipButton != null)
        {          
            GameSettings.SubscriptionSettings settings = Umbrella.Instance.GameSettings.GetGameSettings().subscriptionSettings;
            
            if (!settings.GetSubscriptionEnabled())
            {
                m_vipButton.SetActive(false);
                return;
            }
    
            if (Umbrella.Instance.Market.GetSubscribed())
            {
                m_vipButton.SetActive(false);
                return;
            }

            m_vipButton.SetActive(true);
        }
    }

    public void OnVIPPressed()
    {
        // The event is sent only when the pop-up call returns true.
        if (Umbrella.Instance.Market.ShowUserRequestedSubscriptionFullScreenPopUp() == true)
        {
          Umbrella.Instance.Analytics.SendEvent("subscription_popup_shown", "location", m_location);
        }
    }


}
