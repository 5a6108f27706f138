/*
 * Builds a confirmation tip for clearing the app cache and declares a page widget whose state
 * comes from StatePageFuns. The tip's state reads two values from its CacheClearTip widget: the
 * cache size, which is joined into the message text, and an optional valueChanged callback.
 * Tapping cancel only pops the current route. Tapping confirm calls the callback with true and
 * then pops.
 */
using System.Collections.Generic;
using Common;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.painting;
using TextStyle = Unity.UIWidgets.painting.TextStyle;
using Size = Unity.UIWidgets.ui.Size;
using Unity.UIWidgets.material;
using Unity.UIWidgets.widgets;

namespace PageParent
//清理缓存提示
{
    /// <summary>
    /// State for the cache-clear tip; everything it shows and reports comes from its widget, and it
    /// keeps no fields of its own.
    /// </summary>
    internal class _StateCacheClearTip : State<CacheClearTip>
    {
        /// <summary>
        /// Centres a white 320 by 196 box with 8-pixel rounded corners vertically. Inside, the
        /// message and a row of two tappable labels are spread evenly down the box, and the two
        /// labels are spread evenly across the row.
        /// </summary>
        public override Widget build(BuildContext context)
        {
            //返回视图
            return new Column(
                        mainAxisAlignment: MainAxisAlignment.center,
                        children: new List<Widget>()
                        {
                        new Container(
                            decoration: new BoxDecoration(
                                color: Colors.white,
                                borderRadius: BorderRadius.all(8)
                            ),
                            width: 320,
                            height: 196,
                            child: new Column(
                                mainAxisAlignment: MainAxisAlignment.spaceAround,
                                children: new List<Widget>()
                                {
                                    new Center(
                                        child: new Text(
                                            "当前应用缓存大小为" + widget._CacheSize + ", 确定清理？",
                                            style: new TextStyle(fontSize: 14, color: CColor.a3)
                                            )
                                        ),
                                    new Row(
                                        mainAxisAlignment: MainAxisAlignment.spaceAround,
                                        children: new List<Widget>()
                                        {
                                            new GestureDetector(
                                                child: new PreferredSize(
                                                    preferredSize: new Size(72, 48),
                                                    child: new Text(
                                                        "取消",
                                                        style: new TextStyle(fontSize: 14, color: CColor.a4)
                                                        )
                                                    ),
                                                onTap: () => {
                                                    // Cancel closes the tip without calling
                                                    // valueChanged, so the caller is never sent false
                                                    // and hears nothing when the user declines.
                                                    Navigator.of(context).pop();
                                                    }
                                                ),
                                            new GestureDetector(
                                                child:  new PreferredSize(
                                                    preferredSize: new Size(72, 48),
                                                    child: new Text(
                                                        "确定清理",
                                                        style: new TextStyle(fontSize: 14, color: CColor.a2)
                                                        )
                                                    ),
                                                onTap: () => {
                                                    // The tip may be built with no listener; in that
                                                    // case confirming just closes it like cancel does.
                                                    if (widget.valueChanged != null)
                                                    {
                                                        widget.valueChanged(true);
                                                    }
                                                    // The pop comes after the callback, so the caller
                                                    // has already been told of the confirmation when the
                                                    // tip is dismissed.
                                                    Navigator.of(context).pop();
                                                    }
                                                )
                                        }
                                        )
                                }
                            )
                        )
                    }
                    );
        }
    }

    /// <summary>
    /// Stateless shell whose only job is to hand its state to StatePageFuns.
    /// </summary>
    public class PageFuns : StatefulWidget
    {
        public override State createState()
        {
            return new StatePageFuns();
        }
    }
}
