/*
 * Backs a sleep-timer dialog. A switch turns sleep mode on or off and saves that choice in
 * PlayerPrefs under Constants.KEY_SLEEP. Four preset rows and a numeric field each write a delay
 * in minutes to SleepManager.getInstance().timers, which all three controls share. When sleep mode
 * is on, each change is reported through widget.callback. The switch also reports when it is
 * turned off, passing 0. Nothing starts the timer while the dialog is open: dispose reads the
 * saved switch state and the stored delay, then starts or stops SleepManager's timer.
 */
using System;
using System.Collections.Generic;
using Common;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.service;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine;
using BorderStyle = Unity.UIWidgets.painting.BorderStyle;
using Color = Unity.UIWidgets.ui.Color;
using Switch = Unity.UIWidgets.material.Switch;
using Text = Unity.UIWidgets.widgets.Text;

namespace PageParent
{
    class StateSleepDialog : State<SleepDialog>
    {
        /// <summary>
        /// Preset delays in minutes, shown by getSleepItem as "N分钟后". build asks for indices 0 to
        /// 3, so this list must keep at least four entries. For example, index 2 gives 30 minutes.
        /// </summary>
        List<int> timers = new List<int> {10, 20, 30, 60};

        /// <summary>
        /// Mirrors the saved switch state. It is loaded in initState and written back on every
        /// toggle, and dispose decides whether to start the timer from it.
        /// </summary>
        private bool isSleepOpen;
        /// <summary>
        /// -1 means no preset row is highlighted. It is not restored from SleepManager, so a
        /// reopened dialog highlights no row even when a delay is already stored.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Owned by this state. It is created in initState and disposed in dispose.
        /// </summary>
        private TextEditingController _controller;

        public override void initState()
        {
            // The flag is stored as the int 1 or 0. A missing key reads as 0, so sleep mode starts
            // off the first time.
            isSleepOpen = PlayerPrefs.GetInt(Constants.KEY_SLEEP, 0) == 1;

            // The field starts empty rather than showing the stored delay, so the "1-720" hint
            // appears until the user types.
            _controller = new TextEditingController();
            _controller.addListener(() =>
            {
                // Empty text, non-digits and numbers outside the int range fail to parse and
                // return early. Clearing the field therefore keeps the last stored delay.
                if (!int.TryParse(_controller.text, out var _time)) return;
                // The typed delay is clamped to 1–720 minutes before it is stored, as the hint
                // "1-720" reads.
                if (_time < 1) _time = 1;
                else if (_time > 720) _time = 720;
                // A typed delay replaces any preset delay stored earlier. selectedIndex is left as
                // it was, though, so the previously tapped preset row stays highlighted.
                SleepManager.getInstance().timers = _time;
                // Rewriting the text with the clamped value keeps the field in step with what was
                // stored: typing 900 shows 720, and "-5" becomes 1. The cursor is moved to the end
                // of the new text, for example to offset 3 for "720". The write fires this
                // listener again, but the text then parses to the same value and the clamp changes
                // nothing.
                this._controller.value = this._controller.value.copyWith(Convert.ToString(_time),
                    TextSelection.collapsed(Convert.ToString(_time).Length), TextRange.empty);

                // When sleep mode is off, the delay is stored without a report. It is reported
                // later, when the switch is turned on.
                if (widget.callback != null && isSleepOpen)
                {
                    widget.callback(SleepManager.getInstance().timers);
                }
            });
            base.initState();
        }

        /// <summary>
        /// Only forwards to the base class; this state keeps nothing to release here.
        /// </summary>
        public override void deactivate()
        {
            base.deactivate();
        }

        public override void dispose()
        {
            // The controller is released before the timer decision. The decision reads only
            // isSleepOpen and SleepManager, not the field.
            this._controller.dispose();

            // The timer starts only when the dialog goes away with sleep mode on and a delay
            // stored. It runs with whatever delay was last stored, from a preset or from the typed
            // field. Otherwise a timer still running is stopped.
            if (isSleepOpen && SleepManager.getInstance().timers > 0)
            {
                SleepManager.getInstance().startTimer();
            }
            else
            {
                SleepManager.getInstance().stopTimer();
            }

            base.dispose();
        }

        public override Widget build(BuildContext context)
        {
            // A centred white 348-wide card holding, top to bottom: the sleep-mode header with its
            // switch, the four preset rows, and the custom-minutes row.
            return new Column(
                mainAxisAlignment: MainAxisAlignment.center,
                crossAxisAlignment: CrossAxisAlignment.center,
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
                            mainAxisAlignment: MainAxisAlignment.start,
                            crossAxisAlignment: CrossAxisAlignment.start,
                            children: new List<Widget>()
                            {
                                new Container(
                                    height: 16,
                                    margin: EdgeInsets.only(16, 30, 16, 8),
                                    child: new Row(
                                        mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                        crossAxisAlignment: CrossAxisAlignment.center,
                                        children: new List<Widget>()
                                        {
                                            new Text(
                                                "睡眠模式",
                                                style: new TextStyle(
                                                    color: CColor.a3,
                                                    fontSize: 14
                                                )
                                            ),
                                            new Switch(
                                                value: isSleepOpen,
                                                onChanged: (bool? isActive) =>
                                                {
                                                    // The switch passes a nullable bool. A null value
                                                    // changes neither the field nor the saved
                                                    // preference, but the callback below still runs with
                                                    // the current state.
                                                    setState(() =>
                                                    {
                                                        if (isActive != null)
                                                        {
                                                            isSleepOpen = (bool) isActive;
                                                            // The choice is saved right away, so the next
                                                            // initState sees it even if this dialog is never
                                                            // disposed normally.
                                                            PlayerPrefs.SetInt(Constants.KEY_SLEEP, isSleepOpen ? 1 : 0);
                                                        }
                                                    });

                                                    // Runs after setState. For example, with 20 minutes
                                                    // stored, turning the switch on reports 20 and
                                                    // turning it off reports 0.
                                                    if (widget.callback != null)
                                                    {               
                                                        widget.callback(isSleepOpen ? SleepManager.getInstance().timers : 0);
                                                    }
                                                },
                                                activeColor: CColor.a2,
                                                activeTrackColor: CColor.a5,
                                                inactiveThumbColor: CColor.a4,
                                                inactiveTrackColor: CColor.a10
                                            )
                                        }
                                    )
                                ),
                                getSleepItem(0),
                                getSleepItem(1),
                                getSleepItem(2),
                                getSleepItem(3),
                                new Container(
                                    height: 48,
                                    alignment: Alignment.centerLeft,
                                    margin: EdgeInsets.only(24, 0, 18, 0),
                                    child: new Row(
                                        mainAxisAlignment: MainAxisAlignment.start,
                                        crossAxisAlignment: CrossAxisAlignment.center,
                                        children: new List<Widget>()
                                        {
                                            new Text(
                                                "自定义",
                                                style: new TextStyle(
                                                    color: CColor.a3,
                                                    fontSize: 15
                                                )
                                            ),
                                            new Container(
                                                width: 48,
                                                height: 24,
                                                child: new TextField(
                                                    controller: _controller,
                                                    keyboardType: TextInputType.number,
                                                    style: new TextStyle(
                                                        color: CColor.a2,
                                                        fontSize: 12
                                                    ),
                                                    textAlign: TextAlign.center,
                                                    maxLines: 1,
                                                    cursorColor: CColor.a2,
                                                    decoration: new InputDecoration(
                                                        focusedBorder: new UnderlineInputBorder(
                                                            borderSide: new BorderSide(
                                                                color: CColor.a2,
                                                                width: 1,
                                                                style: BorderStyle.solid
                                                            )
                                                        ),
                                                        enabledBorder: new UnderlineInputBorder(
                                                            borderSide: new BorderSide(
                                                                color: CColor.a2,
                                                                width: 1,
                                                                style: BorderStyle.solid
                                                            )
                                                        ),
                                                        border: new UnderlineInputBorder(
                                                            borderSide: new BorderSide(
                                                                color: CColor.a2,
                                                                width: 1,
                                                                style: BorderStyle.solid
                                                            )
                                                        ),
                                                        contentPadding: null,
                                                        hintText: "1-720",
                                                        hintStyle: new TextStyle(
                                                            color: CColor.a2,
                                                            fontSize: 12
                                                        )
                                                    )
                                                )
                                            ),
                                            new Text(
                                                "分钟",
                                                style: new TextStyle(
                                                    color: CColor.a3,
                                                    fontSize: 15
                                                )
                                            )
                                        }
                                    )
                                )
                            }
                        )
                    )
                }
            );
        }

        /// <summary>
        /// Builds the tappable row for timers[index]. The label turns CColor.a2 and the check icon
        /// is shown only when this row's index equals selectedIndex. All other rows get CColor.a3
        /// and an Offstage-hidden icon.
        /// </summary>
        Widget getSleepItem(int index)
        {
            return new GestureDetector(
                child: new Container(
                    height: 48,
                    margin: EdgeInsets.only(24, 0, 18, 0),
                    child: new Row(
                        mainAxisAlignment: MainAxisAlignment.spaceBetween,
                        crossAxisAlignment: CrossAxisAlignment.center,
                        children: new List<Widget>()
                        {
                            new Text(
                                Convert.ToString(timers[index]) + "分钟后",
                                style: new TextStyle(
                                    color: selectedIndex == index ? CColor.a2 : CColor.a3,
                                    fontSize: 15
                                )
                            ),
                            new Offstage(
                                offstage: selectedIndex != index,
                                child: Image.asset("ic_correct",
                                    width: 16,
                                    height: 16)
                            )
                        }
                    )
                ),
                onTap: () =>
                {
                    // setState rebuilds every row. Because only one index is stored, the row
                    // tapped before loses its highlight.
                    setState(() => { selectedIndex = index; });
                    // The preset is stored whether or not sleep mode is on. It is not copied into
                    // the text field, which keeps any text typed before.
                    SleepManager.getInstance().timers = timers[index];
                    // Uses the same rule as the typed field: the callback hears about a preset
                    // only while sleep mode is on.
                    if (widget.callback != null && isSleepOpen)
                    {
                        widget.callback(SleepManager.getInstance().timers);
                    }
                }
            );
        }
    }
}
