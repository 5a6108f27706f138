/*
 * Shows the parent settings page and keeps it in step with PlayerPrefs. initState calls
 * loadSettings to copy the daily watch limit and four lock-period times into fields, then reads
 * the lock switch separately; build renders four fixed-height rows from those fields. Tapping the
 * limit text or any time box opens a dialog through DialogUtils.showDialog. When that dialog's
 * callback reports true, the page rereads the matching key inside setState, so every label comes
 * from storage rather than from a value handed back. The switch is the only control here that
 * writes to PlayerPrefs directly.
 */
using System;
using System.Collections.Generic;
using Common;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine;

namespace PageParent
{
    /// <summary>
    /// 家长和设置页的State
    /// </summary>
    class StatePageParent : State<PageParent>
    {
        #region 数据

        /// <summary>
        /// 播放器计时
        /// </summary>
        private int watchTime = -1;

        /// <summary>
        /// Drives the Switch in the second row. It is stored as an int under KEY_LOCK_PLAYER, 1 for
        /// on and 0 for off, and read back in initState with an equality test against 1.
        /// </summary>
        private bool isLockPlayerTime;

        /// <summary>
        /// 时间锁
        /// </summary>
        private string lockTime1 = "00:00";
        /// <summary>
        /// Second time in the Monday-to-Friday row, shown after the short divider line. Like the
        /// other three, it is a display string, never parsed here, so the box shows whatever text
        /// is stored under its key.
        /// </summary>
        private string lockTime2 = "00:00";
        /// <summary>
        /// First time in the Saturday-to-Sunday row, backed by KEY_LOCK_TIMER_THIRD.
        /// </summary>
        private string lockTime3 = "00:00";
        /// <summary>
        /// Second time in the Saturday-to-Sunday row, backed by KEY_LOCK_TIMER_FOURTH.
        /// </summary>
        private string lockTime4 = "00:00";

        #endregion
        #region 渲染状态
        /// <summary>
        /// 初始化state
        /// </summary>
        public override void initState()
        {
            // The framework's own initState runs before this state reads any settings.
            base.initState();
            // Fields are filled here, before the first build, so the first frame already shows
            // stored values. No setState is needed because nothing has been rendered yet.
            loadSettings();
            // The lock flag is read here rather than in loadSettings. With a default of 0, a
            // missing key leaves the switch off, and any stored value other than exactly 1 (for
            // example 2) also reads as off.
            isLockPlayerTime = PlayerPrefs.GetInt(Constants.KEY_LOCK_PLAYER, 0) == 1;
        }


        /// <summary>
        /// 获得设置文本
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        string getWatchTime(int time)
        {
            // -1 is the marker for no daily limit. It is the default both in loadSettings and after the
            // dialog closes.
            if (time == -1)
                return "不限时";
            // Any other value is printed as a whole number followed by the minutes suffix. For
            // example, 30 gives "30分钟" and 0 gives "0分钟". A negative value other than -1, such as
            // -5, would show as "-5分钟".
            return Convert.ToString(time) + "分钟";
        }


        /// <summary>
        /// 从本地获取数据
        /// </summary>
        private void loadSettings()
        {
            // Each of the four times is read on its own key. A key that was never written yields
            // "00:00", so a fresh install shows "00:00" in all four boxes.
            lockTime1 = PlayerPrefs.GetString(Constants.KEY_LOCK_TIMER_FIRST, "00:00");
            lockTime2 = PlayerPrefs.GetString(Constants.KEY_LOCK_TIMER_SECOND, "00:00");
            lockTime3 = PlayerPrefs.GetString(Constants.KEY_LOCK_TIMER_THIRD, "00:00");
            lockTime4 = PlayerPrefs.GetString(Constants.KEY_LOCK_TIMER_FOURTH, "00:00");
            // The -1 default is what getWatchTime turns into the no-limit label, so an unset key
            // shows as unlimited.
            watchTime = PlayerPrefs.GetInt(Constants.KEY_PLAYER_TIMER, -1);
        }

        /// <summary>
        /// 渲染页面
        /// </summary>
        /// <param name="context">渲染object</param>
        /// <returns></returns>
        public override Widget build(BuildContext context)
        {
            // A scroll view wraps the column so the four 48-unit rows stay reachable when the
            // available height is short. Each row uses spaceBetween to push its label to the left
            // edge and its control to the right.
            return new SingleChildScrollView(
                    child: new Column(
                        mainAxisAlignment: MainAxisAlignment.center,
                        children: new List<Widget>
                        {
                            new Container(
                                height: 48,
                                child: new Row(
                                    mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                    children: new List<Widget>
                                    {
                                        new Text(
                                            "每日观看时长",
                                            style: new TextStyle(
                                                fontSize: 14,
                                                color: CColor.a3
                                            )
                                        ),
                                        new GestureDetector(
                                            child: new Text(
                                                getWatchTime(watchTime),
                                                style: new TextStyle(
                                                    fontSize: 12,
                                                    color: CColor.a4
                                                )
                                            ),
                                            onTap: () =>
                                            {
                                                // The page's own context is used to show the dialog.
                                                // Because barrierDismissible is true, a tap outside
                                                // the dialog can close it. What the callback then
                                                // receives is left to the dialog.
                                                DialogUtils.showDialog(
                                                    context: context,
                                                    barrierDismissible: true,
                                                    builder:
                                                        (BuildContext context1) =>
                                                        {
                                                            // The dialog gets only a result callback, not the
                                                            // current watchTime or a storage key. Whatever it
                                                            // shows as the starting choice therefore comes from
                                                            // its own code, not from this page.
                                                            return new PlayerTimerDialog(
                                                                (bool state) =>
                                                                {
                                                                    // Only a true result triggers a reread. A false
                                                                    // result leaves watchTime and its label exactly as
                                                                    // they were.
                                                                    if (state == true)
                                                                    {
                                                                        // setState is what makes build run again. Without
                                                                        // it, the field would change but the text from
                                                                        // getWatchTime would keep showing the old limit
                                                                        // until some other rebuild.
                                                                        setState(() =>
                                                                        {

                                                                            // The dialog has already saved the chosen limit
                                                                            // under KEY_PLAYER_TIMER, so the page reads it back
                                                                            // rather than taking a value from the callback. The
                                                                            // default -1 must match the one in loadSettings, or an
                                                                            // unset key would show differently after a reopen.
                                                                            watchTime = PlayerPrefs.GetInt(
                                                                                Constants.KEY_PLAYER_TIMER, -1);

                                                                        });
                                                                    }
                                                                }
                                                            );
                                                        }
                                                    );
                                            }
                                        )
                                    }
                                )
                            ),
                            new Container(
                                height: 48,
                                child: new Row(
                                    mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                    children: new List<Widget>
                                    {
                                        new Text(
                                            "禁播时段",
                                            style: new TextStyle(
                                                fontSize: 14,
                                                color: CColor.a3
                                            )
                                        ),
                                        new Switch(
                                            value: isLockPlayerTime,
                                            onChanged: (bool? isActive) =>
                                            {
                                                // The new value is applied and persisted within one
                                                // setState, so the switch position on screen and the
                                                // stored flag change together.
                                                setState(() =>
                                                {
                                                    // The callback parameter is nullable. A null leaves
                                                    // both the field and the stored flag untouched, so
                                                    // the switch stays where it was.
                                                    if (isActive != null)
                                                    {
                                                        // The value is copied into the field before saving,
                                                        // so the next build draws the Switch in the new
                                                        // position.
                                                        isLockPlayerTime = isActive.Value;
                                                        // The 1/0 encoding has to match the equality test
                                                        // against 1 in initState. Storing true as any other
                                                        // number would show the switch as off after the page
                                                        // is reopened.
                                                        PlayerPrefs.SetInt(Constants.KEY_LOCK_PLAYER,isLockPlayerTime ? 1 : 0);
                                                    }
                                                });
                                            },
                                            activeColor: CColor.a2,
                                            activeTrackColor: CColor.a5,
                                            inactiveThumbColor: CColor.a4,
                                            inactiveTrackColor: CColor.a10
                                        )
                                    }
                                )
                            ),
                            new Container(
                                height: 48,
                                child: new Row(
                                    mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                    children: new List<Widget>
                                    {
                                        new Text(
                                            "周一至周五",
                                            style: new TextStyle(
                                                fontSize: 14,
                                                color: CColor.a3
                                            )
                                        ),
                                        new Row(
                                            children: new List<Widget>
                                            {
                                                new GestureDetector(
                                                    child: new Container(
                                                        height: 20,
                                                        constraints: new BoxConstraints(minWidth: 66),
                                                        alignment: Alignment.center,
                                                        decoration: new BoxDecoration(
                                                            color: Colors.transparent,
                                                            border: Border.all(color: CColor.a10),
                                                            borderRadius: BorderRadius.all(10)
                                                        ),
                                                        child: new Text(
                                                            lockTime1,
                                                            style: new TextStyle(
                                                                fontSize: 13,
                                                                color: CColor.a4
                                                            )
                                                        )
                                                    ),
                                                    onTap: () =>
                                                    {
                                                        // Opens the picker for the first Monday-to-Friday
                                                        // time. The other three boxes repeat this pattern
                                                        // and differ only in the key they pass and the field
                                                        // they refresh.
                                                        DialogUtils.showDialog(
                                                            context: context,
                                                            barrierDismissible: true,
                                                            builder:
                                                                (BuildContext context1) =>
                                                                {
                                                                    // The key passed here decides which stored time the
                                                                    // picker works on. It must be the same key reread in
                                                                    // the callback below, or the box would refresh from
                                                                    // a value the dialog did not touch.
                                                                    return new TimerPickerDialog(
                                                                        Constants.KEY_LOCK_TIMER_FIRST,
                                                                        (bool state) =>
                                                                            {
                                                                                // A false result skips the reread, so lockTime1 and
                                                                                // its box keep their current text.
                                                                                if (state == true)
                                                                                {
                                                                                    // Rebuilding through setState is what puts the
                                                                                    // reread time into the box. Changing lockTime1
                                                                                    // without it would not redraw the label.
                                                                                    setState(() =>
                                                                                    {

                                                                                        // TimerPickerDialog is given the storage key and
                                                                                        // writes the chosen time there itself. This rereads
                                                                                        // that same key so the label matches what is stored.
                                                                                        // The "00:00" default must stay the same as in
                                                                                        // loadSettings.
                                                                                        lockTime1 = PlayerPrefs.GetString(
                                                                                            Constants.KEY_LOCK_TIMER_FIRST, "00:00");

                                                                                    });
                                                                                }
                                                                            }
                                                                    );
                                                                }
                                                            );
                                                    }
                                                ),
                                                new Container(
                                                    height: 1,
                                                    width: 12,
                                                    color: CColor.a10,
                                                    child: null,
                                                    margin: EdgeInsets.only(left: 2, right: 2)
                                                ),
                                                new GestureDetector(
                                                    child: new Container(
                                                        height: 20,
                                                        constraints: new BoxConstraints(minWidth: 66),
                                                        alignment: Alignment.center,
                                                        decoration: new BoxDecoration(
                                                            color: Colors.transparent,
                                                            border: Border.all(color: CColor.a10),
                                                            borderRadius: BorderRadius.all(10)
                                                        ),
                                                        child: new Text(
                                                            lockTime2,
                                                            style: new TextStyle(
                                                                fontSize: 13,
                                                                color: CColor.a4
                                                            )
                                                        )
                                                    ),
                                                    onTap: () =>
                                                    {
                                                        // Opens the picker for the second Monday-to-Friday
                                                        // time, shown to the right of the divider.
                                                        DialogUtils.showDialog(
                                                            context: context,
                                                            barrierDismissible: true,
                                                            builder:
                                                                (BuildContext context1) =>
                                                                {
                                                                    // KEY_LOCK_TIMER_SECOND is passed so the picker
                                                                    // works on the second weekday value. The callback
                                                                    // below rereads the same key into lockTime2.
                                                                    return new TimerPickerDialog(
                                                                        Constants.KEY_LOCK_TIMER_SECOND,
                                                                        (bool state) =>
                                                                            {
                                                                                // Only a true result refreshes lockTime2. Otherwise
                                                                                // the box keeps its previous text.
                                                                                if (state == true)
                                                                                {
                                                                                    setState(() =>
                                                                                    {

                                                                                        // The same key that was passed to the picker is
                                                                                        // reread here, with the "00:00" default matching
                                                                                        // loadSettings. As a result, an unset key shows the
                                                                                        // same text here as after a reload.
                                                                                        lockTime2 = PlayerPrefs.GetString(
                                                                                            Constants.KEY_LOCK_TIMER_SECOND, "00:00");

                                                                                    });
                                                                                }
                                                                            }
                                                                    );
                                                                }
                                                            );
                                                    }
                                                )
                                            }
                                        )
                                    }
                                )
                            ),
                            new Container(
                                height: 48,
                                child: new Row(
                                    mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                    children: new List<Widget>
                                    {
                                        new Text(
                                            "周六至周日",
                                            style: new TextStyle(
                                                fontSize: 14,
                                                color: CColor.a3
                                            )
                                        ),
                                        new Row(
                                            children: new List<Widget>
                                            {
                                                new GestureDetector(
                                                    child: new Container(
                                                        height: 20,
                                                        constraints: new BoxConstraints(minWidth: 66),
                                                        alignment: Alignment.center,
                                                        decoration: new BoxDecoration(
                                                            color: Colors.transparent,
                                                            border: Border.all(color: CColor.a10),
                                                            borderRadius: BorderRadius.all(10)
                                                        ),
                                                        child: new Text(
                                                            lockTime3,
                                                            style: new TextStyle(
                                                                fontSize: 13,
                                                                color: CColor.a4
                                                            )
                                                        )
                                                    ),
                                                    onTap: () =>
                                                    {
                                                        // Opens the picker for the first Saturday-to-Sunday
                                                        // time, following the same show, callback and reread
                                                        // sequence as the weekday boxes.
                                                        DialogUtils.showDialog(
                                                            context: context,
                                                            barrierDismissible: true,
                                                            builder:
                                                                (BuildContext context1) =>
                                                                {
                                                                    // KEY_LOCK_TIMER_THIRD ties this picker to
                                                                    // lockTime3. The two must stay paired with the
                                                                    // reread in the callback.
                                                                    return new TimerPickerDialog(
                                                                        Constants.KEY_LOCK_TIMER_THIRD,
                                                                        (bool state) =>
                                                                            {
                                                                                if (state == true)
                                                                                {
                                                                                    setState(() =>
                                                                                    {

                                                                                        // The start of the weekend range comes from
                                                                                        // KEY_LOCK_TIMER_THIRD, the same key given to the
                                                                                        // dialog above. The default matches loadSettings.
                                                                                        lockTime3 = PlayerPrefs.GetString(
                                                                                            Constants.KEY_LOCK_TIMER_THIRD, "00:00");

                                                                                    });
                                                                                }
                                                                            }

                                                                    );
                                                                }
                                                            );
                                                    }
                                                ),
                                                new Container(
                                                    height: 1,
                                                    width: 12,
                                                    color: CColor.a10,
                                                    child: null,
                                                    margin: EdgeInsets.only(left: 2, right: 2)
                                                ),
                                                new GestureDetector(
                                                    child: new Container(
                                                        height: 20,
                                                        constraints: new BoxConstraints(minWidth: 66),
                                                        alignment: Alignment.center,
                                                        decoration: new BoxDecoration(
                                                            color: Colors.transparent,
                                                            border: Border.all(color: CColor.a10),
                                                            borderRadius: BorderRadius.all(10)
                                                        ),
                                                        child: new Text(
                                                            lockTime4,
                                                            style: new TextStyle(
                                                                fontSize: 13,
                                                                color: CColor.a4
                                                            )
                                                        )
                                                    ),
                                                    onTap: () =>
                                                    {
                                                        // Opens the picker for the second Saturday-to-Sunday
                                                        // time, the right-hand box of the last row.
                                                        DialogUtils.showDialog(
                                                            context: context,
                                                            barrierDismissible: true,
                                                            builder:
                                                                (BuildContext context1) =>
                                                                {
                                                                    // KEY_LOCK_TIMER_FOURTH ties this picker to
                                                                    // lockTime4 and to the key that the callback
                                                                    // rereads.
                                                                    return new TimerPickerDialog(
                                                                        Constants.KEY_LOCK_TIMER_FOURTH,
                                                                        (bool state) =>
                                                                            {
                                                                                // A false result leaves lockTime4 unchanged. Only
                                                                                // true leads to the reread and rebuild below.
                                                                                if (state == true)
                                                                                {
                                                                                    setState(() =>
                                                                                    {

                                                                                        // The end of the weekend range comes from
                                                                                        // KEY_LOCK_TIMER_FOURTH, the same key given to the
                                                                                        // dialog above. The default matches loadSettings.
                                                                                        lockTime4 = PlayerPrefs.GetString(
                                                                                            Constants.KEY_LOCK_TIMER_FOURTH, "00:00");

                                                                                    });
                                                                                }
                                                                            }
                                                                    );
                                                                }
                                                            );
                                                    }
                                                )
                                            }
                                        )
                                    }
                                )
                            )
                        }
                    )
                );
        }
        #endregion
    }
}
