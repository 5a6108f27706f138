/*
 * Builds the body of a confirmation dialog asking whether to download over mobile data. The result
 * is a white, rounded 256x144 card with a title, a warning line and cancel and confirm buttons.
 * The caller's callback is stored on the widget, and the state reads it through widget only when
 * confirm is tapped. Both buttons close the dialog with Navigator.pop, so it only behaves as a
 * dialog when it is the top route of the nearest navigator.
 */
using System.Collections.Generic;
using Unity.UIWidgets.widgets;
using UnityEngine;
using Unity.UIWidgets.material;
using Unity.UIWidgets.rendering;
using Common;
using Unity.UIWidgets.ui;
using Color = Unity.UIWidgets.ui.Color;
using Material = UnityEngine.Material;
using Image = Unity.UIWidgets.widgets.Image;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.painting;

namespace AudioPage
{
    public class AudioDlTip : StatefulWidget
    {
        /// <summary>
        /// Optional action for the confirm button; when it is null, confirm only closes the dialog.
        /// </summary>
        public GestureTapCallback tapCallback;

        /// <summary>
        /// Stores the callback as given, null included, with no check at this point.
        /// </summary>
        public AudioDlTip(GestureTapCallback callback)
        {
            tapCallback = callback;
        }
        /// <summary>
        /// Creates the state that draws the dialog. The callback stays on the widget, so a rebuilt
        /// AudioDlTip with a new callback is seen through widget.
        /// </summary>
        public override State createState()
        {
            return new _StateAudioDlTip();
        }
    }

    class _StateAudioDlTip : State<AudioDlTip>
    {
        /// <summary>
        /// Adds nothing beyond the base setup; the state keeps no fields of its own.
        /// </summary>
        public override void initState()
        {
            base.initState();
        }

        /// <summary>
        /// The outer Column centres the fixed-size card in whatever space the parent gives. Inside
        /// the card, spaceAround spreads the title, message and button row evenly over the
        /// 144-pixel height.
        /// </summary>
        public override Widget build(BuildContext context)
        {
            return new Column(
                mainAxisAlignment: MainAxisAlignment.center,
                crossAxisAlignment: CrossAxisAlignment.center,
                children: new List<Widget>
                {
                    new Container(
                        width: 256,
                        height: 144,
                        decoration: new BoxDecoration(
                            color: Colors.white, border: null, borderRadius: BorderRadius.all(8)),
                        child: new Column(
                            mainAxisAlignment: MainAxisAlignment.spaceAround,
                            mainAxisSize: MainAxisSize.max,
                            crossAxisAlignment: CrossAxisAlignment.center,
                            children: new List<Widget>
                            {
                                new Text("是否使用流量下载",
                                    style: new TextStyle(color: CColor.a2, fontSize: 14, inherit: true)),
                                new Text("你正在使用手机网络下载, 确认下载?",
                                    style: new TextStyle(color: CColor.a4, fontSize: 12, inherit: true)),
                                new Row(
                                    mainAxisAlignment: MainAxisAlignment.spaceAround,
                                    mainAxisSize: MainAxisSize.max,
                                    crossAxisAlignment: CrossAxisAlignment.center,
                                    children: new List<Widget>
                                    {
                                        new GestureDetector(child:
                                            new Container(width: 90, height: 30,
                                                alignment: Alignment.center,
                                                child: new Text("取消",
                                                    style: new TextStyle(
                                                        color: CColor.a4, fontSize: 14, inherit: true)),
                                                decoration: new BoxDecoration(
                                                    border: Border.all(color: CColor.a4, width: 1),
                                                    borderRadius: BorderRadius.all(13))), onTap: () =>
                                        {
                                            // Cancel pops the top route of the nearest Navigator
                                            // and never runs the callback.
                                            Navigator.of(context).pop();
                                        }),
                                        new GestureDetector(child:
                                            new Container(width: 90, height: 30,
                                                alignment: Alignment.center,
                                                child: new Text("确定",
                                                    style: new TextStyle(
                                                        color: CColor.a9, fontSize: 14, inherit: true)),
                                                decoration: new BoxDecoration(
                                                    border: null,
                                                    color: CColor.a2,
                                                    borderRadius: BorderRadius.all(13))), onTap: () =>
                                        {
                                            // This null check lets the dialog be built without any
                                            // confirm action.
                                            if (widget.tapCallback != null)
                                            {
                                                widget.tapCallback();
                                            }
                                            // The pop runs after the callback, so the callback
                                            // still runs while this context is mounted. If the
                                            // callback throws, this line is not reached and the
                                            // dialog stays open.
                                            Navigator.of(context).pop();
                                        })
                                    })
                            }))
                }
            );
        }
    }
}
