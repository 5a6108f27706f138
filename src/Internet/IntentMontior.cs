/*
 * Watches Android's connectivity-change broadcast through UnityBroadcastHelper and, while the 4G
 * tip preference is on, shows a toast naming the current network type. start registers only once
 * until stop is called.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace Internet
{
    public class IntentMontior
    {

        /// <summary>
        /// Null while not listening; start creates it and stop clears it.
        /// </summary>
        UnityBroadcastHelper helper;

        public void start()
        {
            if (helper == null)
            {
                helper = new UnityBroadcastHelper();
                helper.startListener(new string[] { "android.net.conn.CONNECTIVITY_CHANGE" }, new IBroadcastListener());
            }
        }

        public void stop()
        {
            if (helper != null)
            {
                // The helper is dropped after stopping, so a later start call registers again.
                helper.stopListener();
                helper = null;
            }
        }

        public class IBroadcastListener : UnityBroadcastHelper.UnityBroadcastListener
        {
            public void onReceiver(string action, Dictionary<string, string> dictionary)
            {

                // A missing preference reads as 1, so the toast shows unless the preference has
                // been set to another value.
                if (action.Equals("android.net.conn.CONNECTIVITY_CHANGE") && PlayerPrefs.GetInt(Constants.KEY_4G_TIP, 1) == 1)
                {

                    Utils.showToast(Utils.getNetWorkType());
                }
            }
        }
    }
}
