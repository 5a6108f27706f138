// Stand-in for the app's Android billing helper com.unity.android.helper.pay.Pay. It answers
// unpaid and not subscribed; buying opens no store and changes nothing. Only a test's own call
// to MarkPaidForTest marks a product paid, and UnmarkPaidForTest takes the mark back.
using System.Collections.Generic;

namespace com.unity.android.helper.pay
{
    public class Pay
    {
        static readonly HashSet<string> paid = new HashSet<string>();

        public static void initSDK() { }

        public static void subscribeManager() => Device.Record("subscribeManager");

        public static bool isHavePayed(string productId)
        {
            lock (paid) return paid.Contains(productId);
        }

        public static bool isHaveSubscribed(string productId) => isHavePayed(productId);

        public static void buyWithPrice(string productName, string productId, string amount, string productType) =>
            Device.Record("buy " + productId + " " + amount);

        public static void getBuyIntent(string productId, string productType) =>
            Device.Record("subscribe " + productId);

        public static void MarkPaidForTest(string productId)
        {
            lock (paid) paid.Add(productId);
        }

        public static void UnmarkPaidForTest(string productId)
        {
            lock (paid) paid.Remove(productId);
        }
    }
}
