/*
 * Shows a fixed network-connection failure message in a white 256x96 box with corners of radius 8,
 * centred on both axes by a full-height column.
 */
using System.Collections.Generic;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;

namespace AudioPage
{
    /// <summary>
    /// Holds no configuration or mutable state; createState only returns the state that draws the
    /// message.
    /// </summary>
    public class NetErrorTip : StatefulWidget
    {
        public override State createState()
        {
            return new _StateNetErrorTip();
        }
    }
    class _StateNetErrorTip : State<NetErrorTip>
    {

        public override Widget build(BuildContext context)
        {
            // The maximum main-axis size lets the column take all the available height, so centre
            // alignment places the box in the vertical middle. Inside the box, Alignment.center
            // centres the text.
            return new Column(
                    children: new List<Widget>
                    {
                        new Container(
                            alignment : Alignment.center,
                            width : 256,
                            height : 96,
                            decoration: new BoxDecoration(
                                Colors.white,
                                borderRadius: BorderRadius.all(8)
                            ),
                            child : new Text(
                                     "网络连接失败！请检查网络设置",
                                    style : new TextStyle(
                                        true,
                                        Common.CColor.a3,
                                        fontSize : 14
                                    )
                            )

                        )

                    },
                mainAxisAlignment : MainAxisAlignment.center,
                mainAxisSize : MainAxisSize.max,
                crossAxisAlignment: CrossAxisAlignment.center
            );

        }
    }


}
