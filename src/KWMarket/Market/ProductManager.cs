using System;
using System.Collections.Generic;
using Billing;
using KWCore;
using KWCore.UI;
using KWGameSettings.GameSettings;
using KWMarket.Events;
using KWMarket.UI;

namespace KWMarket.Market
{
    /// <summary>
    /// The products and special offers of the settings, bought through the store.
    /// </summary>
    public class ProductManager
    {
        public enum PurchaseResult
        {
            SUCCESS,
            FAILED
        }

        private readonly HashSet<string> m_owned = new HashSet<string>();
        private bool m_subscriptionPopUpShown;

        private static GameSettings Settings
        {
            get { return Umbrella.Instance.GameSettings.GetGameSettings(); }
        }

        /// <summary>
        /// Asks the store what the player owns, then tells the listeners.
        /// </summary>
        public void FetchProducts()
        {
            BillingStore.FetchInventory(owned =>
            {
                m_owned.UnionWith(owned);
                MarketEvents.SendProductsFetchedEvent();
                MarketEvents.SendInventoryFetchedEvent();
            });
        }

        public Product GetProductWithCode(string productCode)
        {
            return Array.Find(Settings.products, p => p.productCode == productCode);
        }

        /// <summary>
        /// Buys through the store; a paid product is owned and announced. The callback gets the result either way.
        /// </summary>
        public void BuyProduct(Product product, Action<Product, PurchaseResult> callback)
        {
            BillingStore.Purchase(product.productCode, paid =>
            {
                if (paid)
                {
                    m_owned.Add(product.productCode);
                    MarketEvents.SendProductPurchasedEvent();
                }
                callback(product, paid ? PurchaseResult.SUCCESS : PurchaseResult.FAILED);
            });
        }

        public void BuyNoAds(Action<Product, PurchaseResult> callback)
        {
            BuyProduct(GetProductWithCode(Settings.noAdsProductCode), callback);
        }

        public bool HasPurchasedNoAds()
        {
            return m_owned.Contains(Settings.noAdsProductCode);
        }

        public bool GetSubscribed()
        {
            return m_owned.Contains(Settings.subscriptionProductCode);
        }

        /// <summary>
        /// Shows the subscription pop-up once a boot.
        /// </summary>
        public void TryShowGameSubscriptionPopUp()
        {
            if (!m_subscriptionPopUpShown)
            {
                m_subscriptionPopUpShown = ShowUserRequestedSubscriptionFullScreenPopUp();
            }
        }

        /// <summary>
        /// Shows the subscription pop-up when subscriptions are enabled and not owned; says whether it did.
        /// </summary>
        public bool ShowUserRequestedSubscriptionFullScreenPopUp()
        {
            if (!Settings.subscriptionSettings.GetSubscriptionEnabled() || GetSubscribed())
            {
                return false;
            }

            PopUpBase.ShowPopup<SubscriptionPopUp>(SubscriptionPopUp.PREFAB_NAME);
            return true;
        }

        /// <summary>
        /// Shows the first offer at the location whose product is not owned and, when asked, whose shown count
        /// is under its repeat limit.
        /// </summary>
        public void TryToShowSpecialOfferAtLocation(string location, bool checkRepeatLimit)
        {
            ProductSpecialOffer offer = Array.Find(Settings.specialOffers, o => o.location == location
                && !m_owned.Contains(o.productCode)
                && (!checkRepeatLimit || Umbrella.Instance.Core.GetInt("repeat_shown_count", 0, o.objectID) < o.repeatLimit));

            if (offer != null)
            {
                PopUpBase.ShowPopup<SpecialOfferPopup>(SpecialOfferPopup.PREFAB_NAME).Initialise(offer, null);
            }
        }
    }
}
