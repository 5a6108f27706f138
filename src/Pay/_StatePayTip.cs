/*
 * Renders a modal purchase prompt with three payment tiles, a note and Cancel/Buy buttons, and
 * turns the chosen tile into a payment request. The only mutable state is selectedPayMode, which a
 * tile tap sets through setState; the rebuild then moves the check badge to that tile. Buy reads
 * the same field to pick the PayTool call, so the tile indices passed to getSelectMode must match
 * the branches in the Buy handler. Both buttons close the dialog through the Navigator.
 */
using Common;
using System.Collections.Generic;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine;
using Image = Unity.UIWidgets.widgets.Image;
using TextStyle = Unity.UIWidgets.painting.TextStyle;

namespace Pay
{

    /// <summary>
    /// Widget state for PayTipDialog; the widget supplies name, productId and price, which are used
    /// only for the single-playlist option (index 0).
    /// </summary>
    class _StatePayTip : State<PayTipDialog>
    {
        // 0:歌单单曲  1:月卡  2:年卡
        int selectedPayMode = 0;

        /// <summary>
        /// Rebuilt after every tile tap, because getSelectMode reads selectedPayMode to decide
        /// which tile shows the badge.
        /// </summary>
        public override Widget build(BuildContext context)
        {
            // The outer centered Column places the fixed 400x272 rounded white card in the middle
            // of the route. Inside, spaceBetween pushes the title to the top, the tiles and note
            // to the middle and the buttons to the bottom.
            return new Column(
                mainAxisAlignment : MainAxisAlignment.center,
                children: new List<Widget>
                {
                   new Container(
                    width: 400,
                    height: 272,
                    alignment: Alignment.center,
                    padding: EdgeInsets.only(0,0,0,16),
                    decoration:new BoxDecoration(color:Colors.white,borderRadius: BorderRadius.all(16f)),
                    child: new Column(
                        mainAxisAlignment : MainAxisAlignment.spaceBetween,
                        children: new List<Widget>{
                            new Container(
                                child: new Text("VIP专属",style:new TextStyle(fontSize: 14, color: CColor.a2,decoration: TextDecoration.none)),
                                margin: EdgeInsets.only(0,36,0,0)
                            ),
                            new Column(
                                mainAxisAlignment : MainAxisAlignment.center,
                                children: new List<Widget>{
                                    new Row(
                                        mainAxisAlignment : MainAxisAlignment.spaceAround,
                                        mainAxisSize:MainAxisSize.max,
                                        crossAxisAlignment:CrossAxisAlignment.center,
                                        children : new List<Widget>{
                                            getSelectMode("购买歌单"+widget.price+"元","ic_vip_b1",0),
                                            getSelectMode("月卡15元","ic_vip_b2",1),
                                            getSelectMode("年卡120元","ic_vip_b3",2)
                                        }
                                    ),
                                    new Container(

                                        child: new Text("亲爱的魔耳朵用户，您好。您当前选择的是VIP歌单，只有当您付费成功后即可免费收听哦" , style: new TextStyle(fontSize: 12,color:CColor.a4,decoration: TextDecoration.none)),
                                        margin: EdgeInsets.only(16,12,16,0)
                                    )
                                }
                            ),
                            new Row(
                                mainAxisAlignment : MainAxisAlignment.spaceEvenly,
                                mainAxisSize:MainAxisSize.max,
                                crossAxisAlignment:CrossAxisAlignment.center,
                                children : new List<Widget>{
                                    new GestureDetector(
                                        child:   new Container( 
                                                    width:100,
                                                    height:30,
                                                    decoration:new BoxDecoration(color:CColor.a4,borderRadius: BorderRadius.all(16f)),
                                                    margin: EdgeInsets.only(0,0,0,12),
                                                    alignment: Alignment.center,
                                                    child: new Text("取消" , style: new TextStyle(fontSize: 12,color:Colors.white,decoration: TextDecoration.none))
                                                ),
                                        onTap: () => { Navigator.of(context).pop(); }
                                    ),
                                    new GestureDetector(
                                        child:   new Container( 
                                                    width:100,
                                                    height:30,
                                                    decoration:new BoxDecoration(color:CColor.a2,borderRadius: BorderRadius.all(16f)),
                                                    margin: EdgeInsets.only(0,0,0,12),
                                                    alignment: Alignment.center,
                                                    child: new Text("购买" , style: new TextStyle(fontSize: 12,color:Colors.white,decoration: TextDecoration.none))
                                                ),
                                        onTap: () => {
                                            // Because selectedPayMode starts at 0, pressing Buy
                                            // without touching a tile buys the playlist. A value
                                            // outside 0–2 would match no branch, and the dialog
                                            // would then close without any payment call, but only
                                            // the indices 0, 1 and 2 are ever assigned.
                                            if(selectedPayMode == 0){
                                                // A one-off purchase of this playlist, using the
                                                // widget's own name, product id and price and the
                                                // non-consumable product type.
                                                PayTool.GetInstance()._pay(widget.name,widget.productId,widget.price,PayTool.PRODUCT_TYPE_NON_CONSUMABLE);
                                            }else if(selectedPayMode == 1){
                                                // The monthly and yearly options take no data from
                                                // the widget and subscribe to one of PayTool's fixed
                                                // subscription products.
                                                PayTool.GetInstance()._subscribed(PayTool.PRODUCT_SUBSCRIBE_MONTH);
                                            }else if(selectedPayMode == 2){
                                                PayTool.GetInstance()._subscribed(PayTool.PRODUCT_SUBSCRIBE_YEAR);
                                            }
                                            // The dialog closes right after the PayTool call
                                            // returns, so it is gone whatever that call leads to.
                                            Navigator.of(context).pop();
                                        }
                                    )
                                }
                            ),
                        }
                    )
                     
                   )
                }
            );
        }

        /// <summary>
        /// Builds one 100x64 tile: the cover image fills the tile, the title is centered on top,
        /// and a 30x30 "ic_vip" badge sits in the bottom-right corner. The badge is visible only
        /// when index equals selectedPayMode. For example, with selectedPayMode = 1 the tiles for 0
        /// and 2 are offstage and only the month tile shows the badge.
        /// </summary>
        Widget getSelectMode(string title,string cover,int index)
        {
            return new Container(
                width : 100,
                height : 64,
                child: new GestureDetector(
                    child : new Stack(
                        alignment:Alignment.center,
                        fit: StackFit.loose,
                        overflow: Overflow.clip,
                        children: new List<Widget>{
                            Image.asset(cover,width:100,height:64),
                            new Text(title,style:new TextStyle(fontSize: 12, color: Colors.white,decoration: TextDecoration.none)),
                            new Positioned(
                                new Offstage(offstage:selectedPayMode != index,child:Image.asset("ic_vip",width:30,height:30)),
                                right:0,bottom:0
                            )
                        }
                    ),
                    onTap: () => setState(()=>{
                        // Assigning inside setState schedules a rebuild. Without it the field
                        // would change but the badge would stay on the old tile, while Buy would
                        // still use the new mode.
                        selectedPayMode = index;
                    })
                )
            );
        }

    }

}
