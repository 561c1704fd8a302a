using System;

namespace KWMarket.Market
{
    /// <summary>
    /// An offer shown at a location, until its product is owned or it has been shown repeatLimit times.
    /// </summary>
    [Serializable]
    public class ProductSpecialOffer
    {
        public string objectID;
        public string location;
        public string productCode;
        public string oldProductCode;
        public string title;
        public string subtitle;
        public string body;
        public string previousPricingDescriptor;
        public string currentPricingDescriptor;
        public int repeatLimit;
    }
}
