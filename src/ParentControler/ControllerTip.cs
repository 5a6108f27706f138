/*
 * Shows a message in a white, rounded 256 by 156 card that is centred vertically, with a confirm
 * text under it that closes the current route when tapped. ControllerTip only stores the message,
 * and _StateControllerTip reads it through widget.msg on every build.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.material;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.widgets;
using Common;
using Unity.UIWidgets.ui;

namespace ParentControler
{
    public class ControllerTip : StatefulWidget
    {
        public string msg;

        public ControllerTip(string title) : base()
        {
            msg = title;
        }

        public override State createState()
        {
            return new _StateControllerTip();
        }
    }

    class _StateControllerTip : State<ControllerTip>
    {
        public override Widget build(BuildContext context)
        {
            List<Widget> children = new List<Widget>();
            children.Add(
                        new Center(
                            child: new Text( data: widget.msg,
                              style: new TextStyle(fontSize: 14, color: CColor.a3)
                            )
                        ));
            children.Add(
                        new GestureDetector(
                              onTap: ()=>{
                                  // Pops the top route of the nearest Navigator, so the tip must
                                  // be shown as its own route, such as a dialog, or the tap closes
                                  // the page beneath it.
                                  Navigator.of(context).pop();
                                  },
                              child: new PreferredSize(
                                  preferredSize: new Size(256, 56),
                                  child: new Text(data: "确定", style: new TextStyle(fontSize: 14, color: CColor.a2))
                              )
                        )); 
            // The outer Column centres the fixed-size card, and the inner spaceAround Column
            // spreads the message and the button evenly over its 156 height.
            return new Column(
                mainAxisAlignment: MainAxisAlignment.center,
                children: new List<Widget>
                {
                    new Container(
                        width: 256,
                        height: 156,
                        decoration: new BoxDecoration(
                            color: Colors.white,
                            borderRadius: BorderRadius.all(8)
                        ),
                        child:new Column(
                        mainAxisAlignment: MainAxisAlignment.spaceAround,
                        children: children)
                    )
                }
            );
            
        }
    }
}
