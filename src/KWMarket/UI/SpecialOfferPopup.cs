using KWCore;
using KWCore.Stats;
using KWCore.UI;
using KWCore.Utils;
using KWMarket.Market;
using KWServer.Requests;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace KWMarket.UI
{
    /// <summary>
    /// A type of offer pop-up with a CTA and promotional imagery.
    /// </summary>
    public class SpecialOfferPopup : PopUpBase
    {
        public const string PREFAB_NAME = "Prefabs/Popups/SpecialOfferPopup";
        
        [SerializeField] private Text m_titleText = default(Text);
        [SerializeField] private Text m_subtitleText = default(Text);
        [SerializeField] private Text m_bodyText = default(Text);
        [SerializeField] private Text m_offerText = default(Text);
        [SerializeField] private Text m_offerDescriptorText = default(Text);
        [SerializeField] private Text m_cbaButtonText = default(Text);

        [SerializeField] private RawImage m_mainImage = default(RawImage);
        
        private ProductSpecialOffer m_specialOffer = null;
        
        
        /// <summary>
        /// Stats are written before any text is filled in, so the shown counters and cooldown
        /// markers advance even if a product lookup below returns null. The repeat keys are stored
        /// per offer under its objectID.
        /// </summary>
        public void Initialise(ProductSpecialOffer specialOffer, Texture2D texture)
        {
            UseStatsManager useStatsManager = Umbrella.Instance.Core.GetUseStats();

            // Update tracking stats for when the offer was last displayed.
            Umbrella.Instance.Core.SetLong("last_offer_time", TimeUtils.GetEpochTimeMills());
            // A stored count that is absent reads as 0, so an offer's first display stores 1 and
            // its third stores 3.
            int offersShownLocally = Umbrella.Instance.Core.GetInt("repeat_shown_count", 0, specialOffer.objectID);
            Umbrella.Instance.Core.SetInt("repeat_shown_count", offersShownLocally + 1, specialOffer.objectID);
            Umbrella.Instance.Core.SetLong("repeat_cooldown_last_shown_time", TimeUtils.GetEpochTimeMills(), specialOffer.objectID);
            Umbrella.Instance.Core.SetInt("repeat_cooldown_boots_at_last_shown", useStatsManager.GetNumberOfBoots(), specialOffer.objectID);
            Umbrella.Instance.Core.SetInt("repeat_cooldown_sessions_at_last_shown", useStatsManager.GetNumberOfSessions(), specialOffer.objectID);
            Umbrella.Instance.Analytics.SendEvent("special_offer_popup", "product_id", specialOffer.productCode);
            
            m_specialOffer = specialOffer;

            m_titleText.text = specialOffer.title;
            m_subtitleText.text = specialOffer.subtitle;
            m_bodyText.text = specialOffer.body;
            // With no old product code, or a code whose product is not found, both old-price
            // labels are hidden.
            if (string.IsNullOrEmpty(specialOffer.oldProductCode))
            {
                m_offerText.gameObject.SetActive(false);
                m_offerDescriptorText.gameObject.SetActive(false);
            }
            // Show the old price, if available, otherwise hide it.
            else
            {
                Product previousProduct = Umbrella.Instance.Market.GetProductWithCode(specialOffer.oldProductCode);
                if (previousProduct != null)
                {
                    m_offerText.text = previousProduct.localizedPrice;
                    m_offerDescriptorText.text = specialOffer.previousPricingDescriptor;
                }
                else
                {
                    m_offerText.gameObject.SetActive(false);
                    m_offerDescriptorText.gameObject.SetActive(false);
                }
            }
            // CTA button used to buy the new price.
            Product currentProduct = Umbrella.Instance.Market.GetProductWithCode(specialOffer.productCode);
            // If the product is not found, the button keeps its prefab text.
            if (currentProduct != null)
            {
                m_cbaButtonText.text = specialOffer.currentPricingDescriptor + " " + currentProduct.localizedPrice;
            }
            
            // A null texture leaves the image the prefab already shows.
            if (texture != null)
            {
                m_mainImage.texture = texture;
            }
        }
        
        public void OnCTAPressed()
        {
            Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.ButtonNegative);

            // Only NotReachable counts as offline. Any carrier or local network passes, even if
            // the store itself cannot be reached.
            bool isOnline = Application.internetReachability != NetworkReachability.NotReachable;
            if (!isOnline)
            {
                Umbrella.Instance.Core.ShowPopUpInfo(null);
                return;
            }
            
            // m_specialOffer is only set by Initialise, so pressing before Initialise dereferences
            // null here.
            Product product = Umbrella.Instance.Market.GetProductWithCode(m_specialOffer.productCode);
            Umbrella.Instance.Market.BuyProduct(product, ProductPurchased);
        }

        /// <summary>
        /// Callback for whenever a product is successfully purchased.
        /// </summary>
        /// <param name="product">The IAPItem of the product, with important metadata that can be used to verify the
        /// authenticity of the purchase.</param>
        /// <param name="result">The purchase result returned from the store.</param>
        private void ProductPurchased(Product product, ProductManager.PurchaseResult result)
        {
            // On any result other than SUCCESS the pop-up stays open so the player can try again.
            if (result != ProductManager.PurchaseResult.SUCCESS)
            {
                // Nothing to do on failure.
                return;
            }
            
            Close();
        }
    }
}
