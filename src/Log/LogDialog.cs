/*
 * Builds a modal login chooser. It is a white rounded card with a heading, three tappable provider
 * icons, a terms line with two underlined links and a login button, plus a small close icon laid
 * over the card's top-right corner. Each provider icon first calls its matching method on the
 * shared `LogTool` instance and then pops the current route, so the dialog closes right after the
 * sign-in call is started. The close icon only pops the route. The terms links get their tap
 * recognizers from `getUserAgreement()` and `getPrivatePolicy()`, and the nested `_StateLog` class
 * holds no fields, so every `build` produces the same tree.
 */
using Common;
using System.Collections.Generic;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.service;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;

namespace Log
{
    public partial class LogDialog : StatefulWidget
    {
        /// <summary>
        /// The framework calls this to get the state object that builds the dialog. A fresh
        /// `_StateLog` is returned on each call, so no state is shared between separate dialog
        /// instances.
        /// </summary>
        public override State createState()
        {
            // `_StateLog` has no fields, so nothing carries over between builds; the widget tree
            // depends only on the `BuildContext`.
            return new _StateLog();
        }

        partial class _StateLog: State<LogDialog>
        {
            /// <summary>
            /// Tap handler that delegates straight to the static `Terms._showUserAgreement`. It
            /// keeps no state of its own, so it can be called any number of times.
            /// </summary>
            private void onTapUserAgreement()
            {
                // The call goes through the `Terms` class name, so no instance or context is
                // passed. What it shows and how it is dismissed is decided inside `Terms`.
                Terms._showUserAgreement();
            }

            /// <summary>
            /// Tap handler that delegates straight to the static `Terms._showPrivatePolicy`,
            /// matching `onTapUserAgreement` in shape.
            /// </summary>
            private void onTapPrivatePolicy()
            {
                // As with the agreement handler, no context is passed, so whatever this shows is
                // handled by `Terms`.
                Terms._showPrivatePolicy();
            }

            /// <summary>
            /// Lays out the dialog as an outer centred `Column` holding a `Stack`. The card is the
            /// first, unpositioned `Stack` child. The close icon is the second child, which the
            /// `Stack` aligns to its top-right corner and paints on top.
            /// </summary>
            public override Widget build(BuildContext context)
            {
                // With `MainAxisAlignment.center`, the outer column centres the card vertically in
                // whatever height the route gives it. Inside the card, `spaceBetween` pins the
                // heading to the top, under a 36-pixel top margin, and the login button to the
                // bottom, above the card's 16-pixel bottom padding. The icon row and terms line go
                // in the middle. `EdgeInsets.only` takes left, top, right and bottom in that
                // order, so `(0,0,0,16)` pads only the bottom. With `StackFit.loose`, the card
                // keeps its fixed 348 by 256 size. The close icon's 20-pixel box with a top and
                // right margin of 16 lands inside the card's rounded corner instead of on its
                // edge.
                return new Column(
                    mainAxisAlignment: MainAxisAlignment.center,
                    children: new List<Widget>
                    {
                        new Stack(
                            alignment: Alignment.topRight,
                            fit: StackFit.loose,
                            overflow: Overflow.clip,
                            children: new List<Widget>{
                                new Container(
                                    width: 348,
                                    height: 256,
                                    alignment: Alignment.center,
                                    padding: EdgeInsets.only(0,0,0,16),
                                    decoration: new BoxDecoration(
                                        color: Colors.white,
                                        borderRadius: BorderRadius.all(16.0f)
                                    ),
                                    child: new Column(
                                        mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                        children: new List<Widget>
                                        {
                                            new Container(
                                                margin: EdgeInsets.only(0, 36, 0, 0),
                                                child: new Text(
                                                    "选择登录方式",
                                                    style: new TextStyle(
                                                        fontSize: 14,
                                                        color: Colors.black
                                                    )
                                                )
                                            ),
                                            new Column(
                                                mainAxisAlignment: MainAxisAlignment.center,
                                                children: new List<Widget>
                                                {
                                                    new Row(
                                                        mainAxisAlignment: MainAxisAlignment.spaceAround,
                                                        children: new List<Widget>
                                                        {
                                                            new GestureDetector(
                                                                child: Image.asset("ic_huawei", width: 56, height: 56, fit: BoxFit.scaleDown),
                                                                onTap: () =>
                                                                {
                                                                    // `_getInstance()` is called on every tap instead of
                                                                    // being cached, so each tap reaches whatever single
                                                                    // instance `LogTool` hands out. The sign-in call
                                                                    // runs before the pop, so it starts while the
                                                                    // dialog's context is still mounted.
                                                                    LogTool._getInstance()._logHuaWei();
                                                                    // `Navigator.of(context)` looks up the nearest
                                                                    // navigator from this build context and pops the top
                                                                    // route, which closes the dialog. The pop runs right
                                                                    // after `_logHuaWei` returns and does not depend on
                                                                    // whether sign-in succeeds.
                                                                    Navigator.of(context).pop();
                                                                }
                                                            ),
                                                            new GestureDetector(
                                                                child: Image.asset("ic_wechat", width: 56, height: 56, fit: BoxFit.scaleDown),
                                                                onTap: () =>
                                                                {
                                                                    // Same pattern as the first icon, using
                                                                    // `_logWeChat`: start the provider sign-in on the
                                                                    // shared `LogTool` instance, then close the dialog.
                                                                    LogTool._getInstance()._logWeChat();
                                                                    // Closes the dialog after `_logWeChat` returns. If a
                                                                    // future change makes this call fail before the pop,
                                                                    // the dialog would stay open.
                                                                    Navigator.of(context).pop();
                                                                }
                                                            ),
                                                            new GestureDetector(
                                                                child: Image.asset("ic_qq", width: 56, height: 56, fit: BoxFit.scaleDown),
                                                                onTap: () =>
                                                                {
                                                                    // Same pattern as the other two icons, using
                                                                    // `_logQQ`. All three icons share the 56 by 56 size
                                                                    // with `BoxFit.scaleDown`, so larger images shrink
                                                                    // to fit while smaller ones keep their natural size.
                                                                    LogTool._getInstance()._logQQ();
                                                                    // Closes the dialog after `_logQQ` returns, in the
                                                                    // same order as the other two provider taps.
                                                                    Navigator.of(context).pop();
                                                                }
                                                            ),
                                                        }
                                                    ),
                                                    new Container(
                                                        margin: EdgeInsets.only(0, 12, 0, 0),
                                                        child: new RichText(
                                                            text: new TextSpan(
                                                                text: "",
                                                                children: new List<TextSpan>
                                                                {
                                                                    new TextSpan(
                                                                        "登录代表您同意",
                                                                        style: new TextStyle(
                                                                            fontSize: 12,
                                                                            color: CColor.a4
                                                                        )
                                                                    ),
                                                                    new TextSpan(
                                                                        "用户使用协议",
                                                                        style: new TextStyle(
                                                                            fontSize: 12,
                                                                            decoration: TextDecoration.underline,
                                                                            decorationColor: CColor.a4,
                                                                            decorationStyle: TextDecorationStyle.solid,
                                                                            color: CColor.a4
                                                                        ),
                                                                        recognizer: getUserAgreement()
                                                                    ),
                                                                    new TextSpan(
                                                                    "及",
                                                                        style: new TextStyle(
                                                                            fontSize: 12,
                                                                            color: CColor.a4
                                                                        )
                                                                    ),
                                                                    new TextSpan(
                                                                        "隐私声明",
                                                                        style: new TextStyle(
                                                                            fontSize: 12,
                                                                            decoration: TextDecoration.underline,
                                                                            decorationColor: CColor.a4,
                                                                            decorationStyle: TextDecorationStyle.solid,
                                                                            color: CColor.a4
                                                                        ),
                                                                        recognizer: getPrivatePolicy()
                                                                    )
                                                                }
                                                            )
                                                        )
                                                    )
                                                }
                                            ),
                                            new FlatButton(
                                                child: new PreferredSize(
                                                    child: new Text(
                                                        "登录"
                                                    ),
                                                    preferredSize: new Size(126, 36)
                                                ),
                                                onPressed: () =>
                                                {
                                                   
                                                },
                                                shape: new RoundedRectangleBorder(new BorderSide(CColor.a2, 1, BorderStyle.solid), BorderRadius.all(16.0f)),
                                                color: CColor.a2,
                                                textColor: Colors.white,
                                                splashColor: CColor.a2,
                                                clipBehavior: Clip.none,
                                                materialTapTargetSize: null
                                            )
                                        }
                                    )
                                ),
                                new Container(
                                    width: 20,
                                    height: 20,
                                    margin: EdgeInsets.only(0, 16, 16, 0),
                                    child: new GestureDetector(
                                        child: Image.asset("ic_cancel", width: 16, height: 16),
                                        onTap: () =>
                                        {
                                            // The close icon only pops the route, without calling
                                            // `LogTool`, so dismissing the dialog this way starts
                                            // no sign-in. The 16 by 16 image sits in a 20 by 20
                                            // container, and that container is the
                                            // `GestureDetector`'s whole tap area.
                                            Navigator.of(context).pop();
                                        }
                                    )
                                )
                            }
                        )
                    }
                );
            }
        }
    }
}
