/*
 * Stateful UI widget that holds a product's name, id and price; each createState call gives it a
 * new _StatePayTip to hold its changing state.
 */
using UnityEngine;

namespace Pay
{


    public class PayTipDialog : Unity.UIWidgets.widgets.StatefulWidget
    {
        public string name;
        
        public string productId;

        public string price = "0";

        /// <summary>
        /// Passes a null key to the base widget.
        /// </summary>
        public PayTipDialog(string name, string price, string productId) : base(null)
        {
            this.name = name;
            this.productId = productId;
            this.price = price;
        }


        public override Unity.UIWidgets.widgets.State createState()
        {
            return new _StatePayTip();
        }
    }
}
