/*
 * Bridges Android broadcasts to C# through a Java helper object. startListener creates that object
 * lazily, registers the action names and installs a proxy that implements the Java listener
 * interface. When Java calls the proxy, it reads the pending extras as parallel key and value
 * arrays, pops them, builds a dictionary and forwards it with the action to the C# listener. The
 * other methods assume startListener has already created the Java object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Internet
{
    public class UnityBroadcastHelper
    {

        /// <summary>
        /// Created only by initJavaObject, which startListener calls; until then the other methods
        /// have no object to call.
        /// </summary>
        private AndroidJavaObject javaObject;
        public UnityBroadcastHelper() { }

        private void initJavaObject()
        {

            if (javaObject == null)
            {
                javaObject = new AndroidJavaObject("com.unity.android.helper.internet.UnityBroadcastHelper");
            }
        }

        public void startListener(string[] actions, UnityBroadcastListener listener)
        {
            initJavaObject();
            // Registration happens before the listener is set, so an event arriving between the
            // two calls finds no listener.
            // Wrapped in object[] so the array reaches Java as one String[] argument, not as
            // separate strings.
            javaObject.Call<string>("startRegister", new object[] { actions });
            NetStateListenerAdapter adapter = new NetStateListenerAdapter(listener, javaObject);
            javaObject.Call("setListener", adapter);
        }

        public void stopListener()
        {
            javaObject.Call("stop");
        }



        public string[] getKeys()
        {
            return javaObject.Call<string[]>("getKeys");
        }

        public string[] getValues()
        {

            return javaObject.Call<string[]>("getValues");
        }

        public bool hasKeyValue()
        {
            return javaObject.Call<bool>("hasKeyValue");
        }

        /// <summary>
        /// Java calls onReceiver on this proxy by name through Unity's bridge, so the method needs
        /// no public modifier.
        /// </summary>
        public class NetStateListenerAdapter : AndroidJavaProxy
        {

            private readonly UnityBroadcastListener listener;
            private readonly AndroidJavaObject javaObject;

            public NetStateListenerAdapter(UnityBroadcastListener listener, AndroidJavaObject javaObject)
                        : base("com.unity.android.helper.internet.NetStatusListener")
            {

                this.listener = listener;
                this.javaObject = javaObject;
            }


            void onReceiver(string action)
            {
                // With no pending extras, the event is dropped and the C# listener is not called.
                bool hasKeyValue = javaObject.Call<bool>("hasKeyValue");
                if (!hasKeyValue)
                {
                    return;
                }
                string[] keys = javaObject.Call<string[]>("getKeys");
                string[] values = javaObject.Call<string[]>("getValues");
                // Popping after the read removes this entry, so the next event reads the next one.
                javaObject.Call("pop");

                Dictionary<string, string> dic = new Dictionary<string, string>();
                int len = keys.Length;
                Debug.Log("onReceive: dictionary: " + dic);

                for (var i = 0; i < len; i++)
                {
                    // Keys and values are paired by index; a repeated key keeps its last value.
                    dic[keys[i]] = values[i];
                }

                if (listener != null)
                {
                    listener.onReceiver(action, dic);
                }
            }
        }


        /// <summary>
        /// C# side of the callback, receiving the action name and its extras as a dictionary.
        /// </summary>
        public interface UnityBroadcastListener
        {

            void onReceiver(string action, Dictionary<string, string> dictionary);
        }
    }
}
