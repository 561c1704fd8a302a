namespace KWMarket.Events
{
    /// <summary>
    /// Market events. The events are static, so handlers stay registered until removed.
    /// </summary>
    public static class MarketEvents
    {
        public delegate void BasicEvent();

        public static event BasicEvent ProductsFetched;
        public static event BasicEvent InventoryFetched;
        public static event BasicEvent ProductPurchased;

        public static void SendProductsFetchedEvent()
        {
            ProductsFetched?.Invoke();
        }

        public static void SendInventoryFetchedEvent()
        {
            InventoryFetched?.Invoke();
        }

        public static void SendProductPurchasedEvent()
        {
            ProductPurchased?.Invoke();
        }
    }
}
