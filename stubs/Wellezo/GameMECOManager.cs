// Stand-in for the vendor SDK's in-app purchase manager. The store here answers unpaid: no
// purchase completes, so OnPurchaseIAPProductCallback is never raised.
using System;
using Economy;

namespace Wellezo.Zdk
{
    public static class GameMECOManager
    {
        public static event Action<bool, string, RealMoneyPurchase> OnPurchaseIAPProductCallback;
    }
}
