/*
 * Builds a scrollable membership page with two plan tiles, a row of benefit icons, one action
 * button, and notice text that ends in a tappable terms link. selectedPayMode holds the index of
 * the highlighted tile. _isSubscribed, read from Pay.PayTool in initState, decides what the button
 * does. Tapping a tile stores its index through setState, so the next build moves the check mark.
 * Tapping the button then either opens subscription management or starts the monthly or yearly
 * subscription that matches the stored index.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;
using Unity.UIWidgets.engine;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.material;

namespace PageParent {
    partial class StatePageMember : State<PageMember> {
        
        /// <summary>
        /// Index of the chosen plan tile: 0 for the first and 1 for the second. As an int field it
        /// starts at 0, so the first tile is marked before any tap and the button buys that plan by
        /// default.
        /// </summary>
        private int selectedPayMode;
        /// <summary>
        /// When true, the button shows the cancel label and its tap skips plan selection entirely.
        /// </summary>
        private bool _isSubscribed;
        public override void initState() {
            base.initState();
            // Reading the state here rather than in build queries Pay.PayTool once per State
            // object instead of on every rebuild, so the label reflects a later change only if
            // this field is assigned again.
            _isSubscribed = Pay.PayTool.GetInstance()._isSubscribedState();
        }

        /// <summary>
        /// Forwards a tap to Terms._showTermsService and changes no state of this page.
        /// </summary>
        private void onTapTermsService() {
            Terms._showTermsService();
        }
        
        public override Widget build(BuildContext context) {
            // The vertical scroll view lets the long notice and renewal text scroll instead of
            // overflowing when the screen is shorter than the column.
            return new SingleChildScrollView(
                scrollDirection: Axis.vertical,
                child: _getPrePayWidget()
            );
        }

        /// <summary>
        /// From top to bottom the content is: plan tiles, benefit heading, benefit icons, action
        /// button, notice heading and text, then renewal heading and rich text. The label on the
        /// button is chosen from _isSubscribed at build time, while its tap handler reads both
        /// fields when it runs.
        /// </summary>
        private Widget _getPrePayWidget() {
            return new Column(
                children: new List<Widget>() {
                    new Container(
                        padding: EdgeInsets.only(0, 24, 0, 24),
                        child: new Row(
                            mainAxisAlignment: MainAxisAlignment.spaceEvenly,
                            children: new List<Widget>() {
                                getSelectMode("月卡15元", 0),
                                getSelectMode("年卡120元", 1),
                            }
                        )
                    ),
                    new Container(
                        margin: EdgeInsets.only(0, 14, 0, 0),
                        child: new Text(
                            "专享属于你的权益",
                            style: new TextStyle(
                                fontSize: 12,
                                color: CColor.a4,
                                backgroundColor: null
                            )
                        )
                    ),
                    new Row(
                        mainAxisAlignment: MainAxisAlignment.spaceEvenly,
                        children: new List<Widget>() {
                            getBenefitIcon("ic_vip_1"),
                            getBenefitIcon("ic_vip_2"),
                            getBenefitIcon("ic_vip_3"),
                            getBenefitIcon("ic_vip_4"),
                        }
                    ),
                    new GestureDetector(
                        child: new Container(
                            decoration: new BoxDecoration(
                                color: CColor.a2,
                                borderRadius: BorderRadius.all(13)
                            ),
                            width: 90,
                            height: 26,
                            margin: EdgeInsets.only(0, 14, 0, 30),
                            alignment: Alignment.center,
                            
                            child: new Text(
                                _isSubscribed ? "取消订阅" : "购买",
                                style: new TextStyle(
                                    fontSize: 14,
                                    color: CColor.a9
                                )
                            )
                        ),
                        onTap: () => {
                            // Subscribed users are sent to subscription management, and the early
                            // return keeps the tap from also starting a new purchase.
                            if (_isSubscribed) {
                                Pay.PayTool.GetInstance()._subscribeManager();
                                return;
                            }
                            // Index 0 maps to the monthly product and 1 to the yearly one. Any
                            // other value falls through both branches and the tap does nothing, so
                            // a new tile needs a matching branch here.
                            if (selectedPayMode == 0) {
                                Pay.PayTool.GetInstance()._subscribed(Pay.PayTool.PRODUCT_SUBSCRIBE_MONTH);
                            }else if (selectedPayMode == 1) {
                                Pay.PayTool.GetInstance()._subscribed(Pay.PayTool.PRODUCT_SUBSCRIBE_YEAR);
                            }
                        }
                    ),
                    new Container(
                        margin: EdgeInsets.only(0, 16, 0, 0),
                        alignment: Alignment.centerLeft,
                        child: new Text(
                            "温馨提示:",
                            style: new TextStyle(
                                fontSize: 12,
                                color: CColor.a3,
                                backgroundColor: null
                            )
                        )
                    ),
                    new Text(
                        "磨耳朵VIP会员费用属于一次性的权益购买，在开通后的有效期内，根据《会员服务协议》不支持退款，感谢您的支持！支付完成后若会员状态没有改变，请刷新界面或退出应用重新进入。如有任何问题请及时联系客服：support@galnorex.com。",
                        style: new TextStyle(
                            fontSize: 10,
                            color: CColor.a6,
                            backgroundColor: null,
                            height: 2
                        )
                    ),
                    new Container(
                        margin: EdgeInsets.only(0, 16, 0, 0),
                        alignment: Alignment.centerLeft,
                        child: new Text(
                            "自动续费说明:",
                            style: new TextStyle(
                                fontSize: 12,
                                color: CColor.a3,
                                backgroundColor: null
                            )
                        )
                    ),
                    new RichText(
                        text: new TextSpan(
                            "", null, children: new List<TextSpan>() {
                                new TextSpan("欢迎您订阅魔耳朵。如果你想取消订阅，请在订阅周期结束前勾选取消订阅，否则魔耳朵会在下一周期自动扣费。详细说明请参考", 
                                    style: new TextStyle(
                                        fontSize: 10, color: CColor.a6, height: 2, decoration: TextDecoration.none)),
                                new TextSpan("《会员服务条款》", 
                                    style: new TextStyle(
                                        fontSize: 10, color: CColor.a6, height: 2, decoration: TextDecoration.underline), recognizer: getTermsService()),
                                new TextSpan("。", 
                                    style: new TextStyle(
                                        fontSize: 10, color: CColor.a6, height: 2, decoration: TextDecoration.none)),
                                
                            }
                        )
                    ),
                }
            );
        }

        /// <summary>
        /// Builds one plan tile: index 0 gets one background asset and any other index the other,
        /// the title is centred over it, and a 30x30 check image sits in the bottom-right corner.
        /// Offstage hides that check unless the index equals selectedPayMode, so with tiles 0 and 1
        /// only the chosen one shows it.
        /// </summary>
        Widget getSelectMode(string title, int index) {
            return new Container(
                width: 100,
                height: 64,
                child: new GestureDetector(
                    child: new Stack(
                        alignment: Alignment.center, overflow: Overflow.clip, children: new List<Widget>() {
                            Image.asset((index == 0 ? "ic_vip_b2" : "ic_vip_b3")),
                            new Text(
                                title,
                                style: new TextStyle(
                                    fontSize: 12,
                                    color: Colors.white,
                                    backgroundColor: null
                                )
                            ),
                            new Positioned(
                                right: 0,
                                bottom: 0,
                                child: new Offstage(
                                    offstage: selectedPayMode != index,
                                    child: Image.asset("ic_vip", width: 30, height: 30)
                                )
                            )
                        }
                    ),
                    onTap: () => {
                        // setState is needed because selectedPayMode is read during build.
                        // Assigning it without setState would leave the check mark on the old tile
                        // until some other rebuild, even though the button would already use the
                        // new index.
                        setState(() => {
                            selectedPayMode = index;
                        });
                    }
                )
            );
        }

        /// <summary>
        /// The image is an asset name. The 36x36 box with 8 padding on every
        /// side leaves 20x20 for the icon.
        /// </summary>
        Widget getBenefitIcon(string image) {
            // Fixed 36x36 boxes give each of the four icons the same width, so spaceEvenly in the
            // parent row spaces them equally whatever size each asset has.
            return new Container(
                width: 36,
                height: 36,
                padding: EdgeInsets.all(8),
                child: Image.asset(image, alignment: Alignment.center)
            );
        }
        
    }
}
