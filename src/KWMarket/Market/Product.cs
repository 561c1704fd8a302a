/*
 * A serializable record of a product code, which ProductManager matches, and price text.
 */
using System;

namespace KWMarket.Market
{
    [Serializable]
    public class Product
    {
        public string productCode;
        public string localizedPrice;
    }
}
