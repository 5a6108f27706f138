/*
 * Lets the user pick an hour and a minute and saves the choice as a zero-padded time string.
 * initState fills an hour list (0–23) and a minute list (0–59). build turns these lists into two
 * looping Cupertino pickers, whose selection callbacks copy the chosen value into the hour and min
 * fields. A cancel button and a confirm button sit below the pickers. Confirm runs setResult,
 * which formats both fields, writes the string under the widget's key and fires the callback, and
 * then pops the route. The fields start at 0 and change only through the picker callbacks, so
 * confirming without scrolling either wheel saves "00:00".
 */
using System.Collections.Generic;
using Common;
using Unity.UIWidgets.cupertino;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.widgets;
using UnityEngine;
using Color = Unity.UIWidgets.ui.Color;
using TextAlign = Unity.UIWidgets.ui.TextAlign;
using TextStyle = Unity.UIWidgets.painting.TextStyle;

namespace PageParent
{
  /// <summary>
  /// Dialog for choosing the hour and minute of a playback-blocking time. Confirm stores it as
  /// "HH:mm" in PlayerPrefs under prefsKey and calls onDismiss(true); cancel only pops the route, so
  /// onDismiss is not called.
  /// </summary>
  public class TimerPickerDialog : StatefulWidget
  {
        /// <summary>
        /// Read by the state only in setResult, through widget.prefsKey, as the PlayerPrefs key for
        /// the saved time string.
        /// </summary>
        public string prefsKey;
        /// <summary>
        /// May be null; setResult checks for that before calling it, and passes only true.
        /// </summary>
        public ValueChanged<bool> onDismiss;
        public TimerPickerDialog(string prefsKey, ValueChanged<bool> onDismiss)
        {
            this.prefsKey = prefsKey;
            this.onDismiss = onDismiss;
        }

        /// <summary>
        /// Each call gives a fresh state, so a reopened dialog starts again from 00:00 rather than
        /// from an earlier selection.
        /// </summary>
        public override State createState()
        {
            return new _StateTimerPicker();
        }
    }

    /// <summary>
    /// Holds the lists behind both pickers and the current selection, which lives only in this
    /// state until setResult writes it out.
    /// </summary>
    class _StateTimerPicker : State<TimerPickerDialog>
    {
        /// <summary>
        /// Each list's position equals its value, so a picker index maps straight back to the
        /// number shown at that index.
        /// </summary>
        private List<int> hours = new List<int>();
        private List<int> minutes = new List<int>();
        /// <summary>
        /// Both default to 0, which matches the first item of each picker before any scroll.
        /// </summary>
        private int hour;
        private int min;

        public override void initState()
        {
            base.initState();
            // initState runs before the first build, so the lists are full by the time
            // getHourItems and getMinItems iterate them. An empty list would give pickers with no
            // items.
            for (int i = 0; i < 24; i++)
            {
                this.hours.Add(i);
            }

            for (int i = 0; i < 60; i++)
            {
                this.minutes.Add(i);
            }
        }

        /// <summary>
        /// Rebuilding recreates the picker children from the lists, but the selection survives in
        /// the hour and min fields, not in the widgets.
        /// </summary>
        public override Widget build(BuildContext context)
        {
            return new Column(
                mainAxisAlignment: MainAxisAlignment.center,
                children: new List<Widget>
                {
                    new Container(
                        width: 348,
                        height: 292,
                        alignment: Alignment.center,
                        decoration: new BoxDecoration(
                            color: Color.white,
                            borderRadius: BorderRadius.all(8)
                        ),
                        child: new Column(
                                mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                children: new List<Widget>
                                {
                                    new Container(
                                        margin: EdgeInsets.only(0,20,0,0),
                                        alignment: Alignment.bottomCenter,
                                        child: new Text("请设置禁播时段",
                                            style: new TextStyle(
                                                color: CColor.a3,
                                                fontSize: 13
                                            )
                                        )
                                    ),
                                    new Container(
                                        margin: EdgeInsets.only(48,0,48,0),
                                        height: 164,
                                        child: new Row(
                                            mainAxisAlignment: MainAxisAlignment.center,
                                            children: new List<Widget>
                                            {
                                                 new Container(
                                                    width: 126,
                                                    height: 164,
                                                    child: new CupertinoPicker(
                                                        itemExtent: 33,
                                                        onSelectedItemChanged: (int index) =>
                                                        {
                                                            // The index is translated through the hours list,
                                                            // not used as the hour directly, so the label shown
                                                            // and the stored value stay tied to the same list
                                                            // position.
                                                            this.hour = this.hours[index];
                                                        },
                                                        key: new ValueKey<string>("hour"),
                                                        children: getHourItems(),
                                                        backgroundColor:Colors.white,
                                                        looping: true
                                                    )
                                                 ),
                                                  new Container(
                                                    width: 126,
                                                    height: 164,
                                                    child: new CupertinoPicker(
                                                        itemExtent: 33,
                                                        onSelectedItemChanged: (int index) =>
                                                        {
                                                            // Same mapping as the hour picker. For example,
                                                            // index 45 reads minutes[45], which is 45, so min
                                                            // becomes 45.
                                                            this.min = this.minutes[index];
                                                        },
                                                        key: new ValueKey<string>("minute"),
                                                        children: getMinItems(),
                                                        backgroundColor:Colors.white,
                                                        looping: true
                                                    ))
                                            }
                                        )
                                    ),
                                      new Container(
                                        margin: EdgeInsets.only(0,0,0,31),
                                        child: new Row(
                                        mainAxisAlignment:MainAxisAlignment.spaceAround,
                                        children: new List<Widget>
                                        {
                                                    new GestureDetector(
                                                        child: new Container(
                                                            width: 90,
                                                            height: 26,
                                                            alignment: Alignment.center,
                                                            decoration: new BoxDecoration(
                                                                border: Border.all(color: CColor.a4,
                                                                    width: 1.0f),
                                                                borderRadius: BorderRadius.all(13)
                                                            )
                                                        ,
                                                            child: new Text(
                                                                "取消",
                                                                style: new TextStyle(
                                                                    color: CColor.a4,
                                                                    fontSize: 14
                                                                )
                                                            )
                                                        )
                                                        , onTap: () =>
                                                            Navigator.of(context, rootNavigator:false).pop()
                                                    ),
                                                    new GestureDetector(
                                                        child: new Container(
                                                            width: 90,
                                                            height: 26,
                                                            alignment: Alignment.center,
                                                            decoration: new BoxDecoration(color: CColor.a2,
                                                                borderRadius: BorderRadius.all(13)
                                                            )
                                                            ,
                                                            child: new Text(
                                                                "确定",
                                                                style: new TextStyle(
                                                                    color: CColor.a9,
                                                                    fontSize: 14
                                                                )
                                                            ))
                                                        , onTap: () =>
                                                        {
                                                            // The value is stored and onDismiss runs before the
                                                            // pop, so the caller sees the new PlayerPrefs entry
                                                            // by the time the dialog closes.
                                                            setResult();
                                                            // rootNavigator false pops the nearest navigator,
                                                            // the same one the cancel button pops.
                                                            Navigator.of(context, rootNavigator: false).pop();
                                                        }
                                                    )
                                        }
                                    ))
                                })
                        )
                }
            );
        }
        /// <summary>
        /// Builds one label per hour in list order, so the picker's child at index i shows
        /// hours[i]. This keeps the labels in line with the lookup in the hour callback.
        /// </summary>
        private List<Widget> getHourItems()
        {
            List<Widget> children = new List<Widget>();
            foreach (var index in hours)
            {
                children.Add(getItem(index, "时"));
            }

            // A fresh list on each build; nothing caches these widgets.
            return children;
        }
        /// <summary>
        /// Mirrors getHourItems for the 60 minutes, using the minute unit suffix.
        /// </summary>
        private List<Widget> getMinItems()
        {
            List<Widget> children = new List<Widget>();
            foreach (var index in minutes)
            {
                children.Add(getItem(index, "分"));
            }

            return children;
        }
        /// <summary>
        /// The fixed height of 33 equals the pickers' itemExtent, so each label fills exactly one
        /// row of the wheel.
        /// </summary>
        Widget getItem(int value, string unit)
        {
            return new Container(
                alignment: Alignment.center,
                height: 33,
                child: new Text(
                   getMsg(value, unit),
                    style: new TextStyle(
                        color: CColor.a6,
                        fontSize: 13
                    )
                    ,
                    textAlign: TextAlign.center
                )
             
            );
        }

        /// <summary>
        /// Pads single digits to two characters before adding the unit. For example, 5 with the
        /// hour unit gives "05时", and 12 with the minute unit gives "12分". Values of 10 and above
        /// are used as they are.
        /// </summary>
        string getMsg(int value, string unit)
        {
            if (value < 10)
            {
                return "0" + System.Convert.ToString(value) + unit;
            }
            
            return System.Convert.ToString(value) + unit;
        }


        /// <summary>
        /// Formats the selection as "HH:mm" with the same two-digit padding as getMsg. For example,
        /// hour 7 and min 30 give "07:30", and hour 23 and min 5 give "23:05".
        /// </summary>
        void setResult()
        {
            // The "00" starting value is always replaced by one of the two branches; it never
            // reaches the saved string as is.
            string hourStr = "00";
            if (hour < 10)
            {
                hourStr = "0" + System.Convert.ToString(hour);
            }
            else
            {
                hourStr = System.Convert.ToString(hour);
            }
            
            string minStr = "00";
            if (min < 10)
            {
                minStr = "0" + System.Convert.ToString(min);
            }
            else
            {
                minStr = System.Convert.ToString(min);
            }
            

            // The PlayerPrefs entry is overwritten each time the user confirms. The key comes from
            // the widget and is not checked here.
            PlayerPrefs.SetString(widget.prefsKey,hourStr+":"+minStr);
            // Guards the optional callback, so a dialog built with a null onDismiss still saves
            // and closes normally.
            if (widget.onDismiss != null){
                widget.onDismiss(true);
            }
        }
    }
}
