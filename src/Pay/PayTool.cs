/*
 * Wraps static methods of an Android Java class for in-app purchases and subscriptions behind one
 * shared instance. _initSDK must run first, because it is the only method that creates the Java
 * object. The other calls use that object and throw a null reference error if it is missing.
 * Purchase and subscription queries return bools from the Java side. PurchaseInfo holds the fields
 * of one purchase record.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Pay
{
    /**
     * 华为支付SDK
     */
    public class PayTool
    {
        private static PayTool _instance = null;
        private static System.Object obj = new System.Object();

        /** 消耗型商品 */
        public static string PRODUCT_TYPE_CONSUMABLE = "0";
        /** 非消耗型商品 */
        public static string PRODUCT_TYPE_NON_CONSUMABLE = "1";
        /** 自动续期订阅需要在“我的 > 订阅”中提示取消订阅（金额自动扣费），即“自动续费管理” */
        public static string PRODUCT_TYPE_RENEWABLE_SUBSCRIPTION = "2";
        /** 自动续订型商品 */
        public static string PRODUCT_TYPE_RENEWABLE_NON_SUBSCRIPTION = "3";

        /// <summary>
        /// These two IDs are the only subscriptions that _isSubscribedState checks.
        /// </summary>
        public static string PRODUCT_SUBSCRIBE_MONTH = "com.obsalia.kids.story.book.huawei.monthlysubscription";
        public static string PRODUCT_SUBSCRIBE_YEAR = "com.obsalia.kids.story.book.huawei.yearlysubscription";

        private AndroidJavaObject _class;

        private PayTool() {}

        public static PayTool GetInstance()
        {
            if(_instance == null)
            {
                lock (obj)
                {
                    // This double-checked lock works in two steps. The outer test skips locking
                    // once the instance exists. The inner test stops two threads that both saw
                    // null from creating two instances.
                    if (_instance == null)
                    {
                        _instance = new PayTool();
                    }
                }
            }
            return _instance;
        }

        void _getAndroidObject()
        {
            if(_class == null){
                // The object is kept only to reach its class, because every call below is
                // CallStatic.
                _class = new AndroidJavaObject("com.unity.android.helper.pay.Pay");    
            }
        }

        public void _initSDK(){
            _getAndroidObject();
            _class.CallStatic("initSDK");
        }

        public void _destroySDK(){
        }

        public void _subscribeManager()
        {
            _class.CallStatic("subscribeManager");
        }
        
        public bool _isHavePayed(string productId)
        {
            return _class.CallStatic<bool>("isHavePayed",productId);
        }

        public bool _isHaveSubscribed(string productId)
        {
            return _class.CallStatic<bool>("isHaveSubscribed",productId);
        }

        /***
         * 购买
         */
        public void _pay(string productName, string productId, string amount, string productType)
        {
            //应用内支付下单
            _class.CallStatic("buyWithPrice", productName, productId, amount, productType);
        }

        public void _subscribed(string productId)
        {
            // Asks for a buy intent with product type "2", the renewable subscription type.
            _class.CallStatic("getBuyIntent", productId, PRODUCT_TYPE_RENEWABLE_SUBSCRIPTION);
        }

        public bool _isSubscribedState()
        {
            // The monthly product is checked first, and the yearly one is queried only when it
            // returns false. Either one being true is enough.
            if(_isHaveSubscribed(PRODUCT_SUBSCRIBE_MONTH))
            {
                return true;
            }
            if(_isHaveSubscribed(PRODUCT_SUBSCRIBE_YEAR))
            {
                return true;
            }
            return false;
        }

    }

    public class PurchaseInfo
    {
        /** 请求ID */
        public string requestId { get; set; }
        /** 商户ID */
        public string merchantId { get; set; }
        /** 应用ID */
        public string appId { get; set; }
        /** 商品ID */
        public string productId { get; set; }
        /** 购买交易的时间，13位标准时间戳 */
        public string tradeTime { get; set; }

        public override string ToString()
        {
            // Joins the five fields, one per line. A null field shows as empty text.
            return "requestId->" + requestId + " \n merchantId-> " + merchantId + " \n appId-> " + appId + " \n productId-> " + productId + " \n tradeTime-> " + tradeTime;
        }
    }
}
