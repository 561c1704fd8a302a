using KWCore;
using KWMarket;
using KWMarket.Events;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows or hides this object by no-ads ownership; m_noAdsWillTurnOff inverts the rule.
/// </summary>
public class PurchasedNoAdsControlsActive : MonoBehaviour
{
    // Public Data
    [SerializeField] private bool m_noAdsWillTurnOff = false;

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        // If they need to pay for this game, set the actions
        CheckVisibility();

        // Hook into events so we can hide and show the button based on purchases     
        MarketEvents.ProductsFetched += HandleMarketUpdated;
        // C# events still reach this handler while the object is inactive, so a hidden object can
        // turn itself back on.
        MarketEvents.InventoryFetched += HandleMarketUpdated;
        MarketEvents.ProductPurchased += HandleMarketUpdated;
    }

    /// <summary>
    /// Called when the GameObject is destroyed
    /// </summary>
    private void OnDestroy()
    {
        // Unhook the purchase events
        MarketEvents.ProductsFetched -= HandleMarketUpdated;
        MarketEvents.InventoryFetched -= HandleMarketUpdated;
        MarketEvents.ProductPurchased -= HandleMarketUpdated;
    }

    /// <summary>
    /// See if the product has ben purchased.
    /// </summary>
    private void CheckVisibility()
    {
        if (Umbrella.Instance.Market.HasPurchasedNoAds())
        {
            // With m_noAdsWillTurnOff false the object shows only after no-ads is bought; with
            // true it shows only before.
            gameObject.SetActive(!m_noAdsWillTurnOff);
        }
        else
        {
            gameObject.SetActive(m_noAdsWillTurnOff);
        }
    }

    /// <summary>
    /// HandleMarketUpdated
    /// </summary>
    private void HandleMarketUpdated()
    {
        CheckVisibility();
    }
}
