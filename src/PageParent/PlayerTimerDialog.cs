/*
 * Shows a time-limit picker dialog: a white card with a looping wheel of minute values, a cancel
 * button and a confirm button. The wheel's rows come from the same list that maps a selected index
 * back to a value, so rows and values stay aligned. The chosen value lives only in state until
 * confirm, which writes it to PlayerPrefs, calls onDismiss with true and closes the route. Cancel
 * closes without saving. A value of -1 means no limit.
 */
using System.Collections.Generic;
using System;
using Unity.UIWidgets.cupertino;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine;
using Unity.UIWidgets.material;
using Unity.UIWidgets.rendering;
using Newtonsoft.Json;
using Color = Unity.UIWidgets.ui.Color;
using Common;
using TextStyle = Unity.UIWidgets.painting.TextStyle;
using Unity.UIWidgets.service;

namespace PageParent
{
    public class PlayerTimerDialog : StatefulWidget
    {
        /// <summary>
        /// onDismiss may be null; it is only invoked, with true, after a confirmed save.
        /// </summary>
        public PlayerTimerDialog(ValueChanged<bool> onDismiss) : base()
        {
            this.onDismiss = onDismiss;
        }

        public ValueChanged<bool> onDismiss;

        public override State createState()
        {
            return new _StatePlayerTimer();
        }
    }

    class _StatePlayerTimer : State<PlayerTimerDialog>
    {
        /// <summary>
        /// Picker rows are built from this list in order, so a picker index indexes straight back
        /// into it. -1 stays first so the initial item 0 agrees with the default selectedLimit.
        /// </summary>
        List<int> datas = new List<int>
        {
            -1, 5, 10, 20, 30, 40, 50, 60
        };
        /// <summary>
        /// Value saved on confirm. It is set without setState because nothing drawn depends on it.
        /// </summary>
        int selectedLimit = -1;
        FixedExtentScrollController _controller;
        public override void initState()
        {
            base.initState();
            selectedLimit = -1;
            // Item 0 is datas[0] = -1, so confirming without scrolling stores -1.
            _controller = new FixedExtentScrollController(initialItem: 0);
        }

        public override void dispose()
        {
            base.dispose();
            // The controller is created in initState and belongs to this state, so it is released
            // here.
            _controller.dispose();
        }

        public override Widget build(BuildContext context)
        {
            return new Column(
              mainAxisAlignment: MainAxisAlignment.center,
              children: new List<Widget> {
                new Container(
                     width: 348,
                     height: 292,
                     alignment: Alignment.center,
                     decoration: new BoxDecoration(
                        color: Color.white,
                        borderRadius: BorderRadius.all(8.0f)
                     ),
                     child: new Column(
                        mainAxisAlignment: MainAxisAlignment.spaceBetween,
                        children: new List<Widget>
                        {
                           new Container( alignment: Alignment.bottomCenter, margin: EdgeInsets.only(0, 20, 0, 0),child: new Text("时长限制", style: new TextStyle(fontSize:13, color:CColor.a3 )) ),
                            new Container(
                              height: 156,
                              color: Colors.white,
                              margin: EdgeInsets.only(48, 0, 48, 0),
                              child: new CupertinoPicker(
                                 key: new ValueKey<string>("timePicker"), //设计目的是为了测试，不用也可
                                 itemExtent: 33, //每个item的高度
                                 diameterRatio: 1.35f, //picker 的直径，可以理解为picker的3D程度，该值越小picker立体感越强
                                 backgroundColor: Colors.white, //picker的背景色
                                 onSelectedItemChanged: (index)=>{
                                    // Maps the picker index to minutes, e.g. index 3 gives
                                    // datas[3] = 20.
                                    selectedLimit = datas[index];
                                 }, //滑动后的回调，滑动结束后返回当前选中item的索引
                                 children: getChildren(), //通过该列表来加载内部的多个item
                                 useMagnifier: false,
                                 magnification: 1,
                                 scrollController : _controller,//用于控制picker的滑动，可以同通过该控制器控制picker当前选中在哪个位置
                                 looping: true
                                )
                        ),
                        new Container(margin: EdgeInsets.only(0, 0, 0, 31),child: new Row(mainAxisAlignment: MainAxisAlignment.spaceAround, children: new List<Widget> {
                         new GestureDetector(child: new Container(alignment: Alignment.center, width: 90, height: 26, decoration: new BoxDecoration(borderRadius: BorderRadius.all(13), border: Border.all(color: CColor.a4, width: 1)), child: new Text("取消", style: new TextStyle(fontSize: 14, color: CColor.a4))),onTap: ()=>{
                          // Pops without writing PlayerPrefs or calling onDismiss, so any
                          // previously stored limit is kept.
                          Navigator.of(context).pop();
                         }),
                         new GestureDetector(child: new Container(alignment: Alignment.center,width: 90, height: 26, decoration: new BoxDecoration(borderRadius: BorderRadius.all(13), color: CColor.a2), child: new Text("确定", style: new TextStyle(fontSize: 14, color: CColor.a9))),onTap: ()=>{
                                  // Stores -1 for no limit, otherwise the number of minutes.
                                  PlayerPrefs.SetInt(Common.Constants.KEY_PLAYER_TIMER, selectedLimit);
                                  // The callback is optional, so it is guarded before use.
                                  if(widget.onDismiss != null){widget.onDismiss(true);}
                                Navigator.of(context).pop();
                              }),
                      } )),
                  }))
              }
            );
        }

        /// <summary>
        /// One row per datas entry, in the same order, keeping picker indices aligned with datas.
        /// </summary>
        List<Widget> getChildren()
        {
            List<Widget> list = new List<Widget>();
            foreach (int d in datas)
            {
                list.Add(getItem(d));
            }
            return list;
        }

        Widget getItem(int time)
        {
            // Height 33 matches the picker's itemExtent so each row fills one slot.
            return new Container(alignment: Alignment.center, height: 33, color: Colors.white, child: new Text(getMsg(time), style: new TextStyle(fontSize: 13, color: CColor.a6), textAlign: TextAlign.center));
        }

        string getMsg(int time)
        {
            // -1 is the no-limit sentinel and gets its own label. Any other value becomes the
            // number plus a minutes suffix, e.g. 20 gives "20分钟".
            if(time == -1)
            {
                return "不限时";
            }

            return Convert.ToString(time) + "分钟";
        }      
    }
}
