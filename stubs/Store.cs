// Stand-in for the app store / billing service, not its code. It answers unpaid: no item is
// bought until a test calls MarkBoughtForTest, which also raises InAppPurchuaseSuccess. The coin
// balance is kept in memory.
using System.Collections.Generic;

namespace IAP
{
    public enum IAPItemID
    {
        iap_HealthBooster,
        iap_IndestructibleMode
    }

    public class StoreManager
    {
        private static StoreManager instance;

        public static StoreManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StoreManager();
                }
                return instance;
            }
        }

        private readonly HashSet<IAPItemID> bought = new HashSet<IAPItemID>();

        public bool IsInitialized { get; set; } = true;

        public int CurrencyCount { get; set; }

        public event System.Action<string> InAppPurchuaseSuccess;

        public event System.Action RestoreSuccess;

        public bool ItemOrDependenciesPurchaseCheck(IAPItemID item)
        {
            return bought.Contains(item);
        }

        /// <summary>
        /// Only a test calls this: it marks the item bought as the store would after a payment.
        /// </summary>
        public void MarkBoughtForTest(IAPItemID item)
        {
            bought.Add(item);
            if (InAppPurchuaseSuccess != null)
            {
                InAppPurchuaseSuccess(item.ToString());
            }
        }
    }
}
