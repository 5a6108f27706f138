/*
 * Shows a white, rounded consent card with a heading, a scrollable notice and two actions below
 * it. Highlighted spans in the notice link to the user service agreement and the privacy policy.
 * Tapping agree stores the integer 1 under the PlayerPrefs key PROTOCOL and pops the current
 * route. Tapping the decline text quits the application without storing anything. The card sits
 * inside a WillPopScope whose back-press callback returns a single promise kept in a field. The
 * two private action methods forward to static methods on Terms, which display the linked
 * documents.
 */
using System.Collections.Generic;
using RSG;
using UnityEngine;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.ui;

namespace Common
{
    public partial class Protocol : StatelessWidget
    {
        /// <summary>
        /// Delegates to the static Terms._showTermsService to display the user service agreement;
        /// it reads and changes none of this widget's own state.
        /// </summary>
        private void _actionTermsService()
        {
            Terms._showTermsService();
        }

        /// <summary>
        /// Delegates to the static Terms._showPrivatePolicy to display the privacy policy, in the
        /// same way as the terms action above it.
        /// </summary>
        private void _actionPrivatePolicy()
        {
            Terms._showPrivatePolicy();
        }

        /// <summary>
        /// Builds a fresh widget tree on every call. The only per-instance state it reads is the
        /// backPressPromise field, and the button callbacks capture context so they can reach the
        /// enclosing Navigator.
        /// </summary>
        public override Widget build(BuildContext context)
        {
            // The outer Column uses spaceBetween, so the heading stays at the top, the button
            // group at the bottom and the notice in between. The notice is wrapped in
            // SingleChildScrollView, so long text scrolls inside its 16-pixel margin instead of
            // overflowing the card. The notice's root TextSpan has empty text and a null style and
            // only holds its children. Children coloured a4 are plain text, while those coloured
            // a2 carry recognizers and act as links. The privacy policy link appears twice, and
            // each occurrence gets its own _getPrivatePolicy call.
            return new WillPopScope(
                child: new Container(
                    decoration: new BoxDecoration(
                        color: Colors.white,
                        borderRadius: BorderRadius.all(16)
                    ),
                    padding: EdgeInsets.only(24, 16, 24, 16),
                    child: new Column(
                        mainAxisAlignment: MainAxisAlignment.spaceBetween,
                        crossAxisAlignment: CrossAxisAlignment.center,
                        children: new List<Widget>
                        {
                            new Container(
                                padding: EdgeInsets.only(top: 24),
                                child: new Text(
                                    "温馨提示",
                                    style: new TextStyle(
                                        fontSize: 16,
                                        color: CColor.a2
                                    )
                                )
                            ),
                            new Container(
                                margin: EdgeInsets.all(16),
                                child: new SingleChildScrollView(
                                    scrollDirection: Axis.vertical,
                                    child: new RichText(
                                        text: new TextSpan(
                                            "",
                                            null,
                                            new List<TextSpan>()
                                            {
                                                new TextSpan(text: "欢迎来到魔耳朵APP\n根据法律规定，我们制订了《",
                                                        style: new TextStyle(fontSize: 14, color: CColor.a4)),
                                                new TextSpan(text: "魔耳朵用户服务协议",
                                                        style: new TextStyle(fontSize: 14, color: CColor.a2),
                                                        recognizer: _getTermsService()),
                                                new TextSpan(text: "》及《",
                                                        style: new TextStyle(fontSize: 14, color: CColor.a4)),
                                                new TextSpan(text: "魔耳朵隐私政策",
                                                        style: new TextStyle(fontSize: 14, color: CColor.a2),
                                                        recognizer: _getPrivatePolicy()),
                                                new TextSpan(text: "》。对于其中您需要注意的" +
                                                                   "内容，我们已进行了标注。您" +
                                                                   "点击“同意”代表您接受上述文" +
                                                                   "件。我们建议您在操作前仔细" +
                                                                   "阅读。\n您确认并承诺您本人为" +
                                                                   "魔耳朵APP/服务之儿童的监护人" +
                                                                   "或使用魔耳朵产品服务/服务的" +
                                                                   "成年用户，您同意魔耳朵《",
                                                        style: new TextStyle(fontSize: 14, color: CColor.a4)),
                                                new TextSpan(text: "隐私政策",
                                                        style: new TextStyle(fontSize: 14, color: CColor.a2),
                                                        recognizer: _getPrivatePolicy()),
                                                new TextSpan(text: "》手机和使用您和/或孩子的个人信" +
                                                                   "息。", 
                                                        style: new TextStyle(fontSize: 14, color: CColor.a4))
                                            }
                                        )
                                    )
                                )
                            ),
                            new Container(
                                width: 144,
                                padding: EdgeInsets.only(bottom: 24),
                                child: new Column(
                                    crossAxisAlignment: CrossAxisAlignment.center,
                                    children: new List<Widget>
                                    {
                                        new GestureDetector(
                                            child: new Container(
                                                width: 144,
                                                height: 36,
                                                alignment:  Alignment.center,
                                                decoration: new BoxDecoration(
                                                    color: CColor.a2,
                                                    borderRadius: BorderRadius.all(16)
                                                ),
                                                child: new Text(
                                                    "同意",
                                                    style: new TextStyle(
                                                        fontSize: 16,
                                                        color: Colors.white
                                                    ),
                                                    textAlign: TextAlign.center
                                                )
                                            ),
                                            onTap: () =>
                                            {
                                                // Consent is written before the pop, so the key
                                                // PROTOCOL already holds 1 when the route closes.
                                                // Nothing in this widget writes any other value to
                                                // that key or clears it.
                                                PlayerPrefs.SetInt("PROTOCOL", 1);
                                                // Removes the topmost route of the nearest Navigator
                                                // found from the captured context. This calls
                                                // Navigator.pop directly rather than going through a
                                                // back press, so the onWillPop promise plays no part
                                                // here.
                                                Navigator.of(context).pop();
                                            }
                                        ),
                                        new GestureDetector(
                                            child: new Container(
                                                padding: EdgeInsets.only(top: 12),
                                                child: new Text(
                                                    "不同意并退出",
                                                    style: new TextStyle(
                                                        fontSize: 14,
                                                        color: CColor.a6
                                                    )
                                                )
                                            ),
                                            onTap: () =>
                                            {
                                                // Declining stores no flag, so PROTOCOL keeps
                                                // whatever value it had before. Unity ignores
                                                // Application.Quit inside the editor, so there the
                                                // card simply stays open.
                                                Application.Quit();
                                            }
                                        )
                                    }
                                )
                            )
                        }
                    )
                ),
                onWillPop: () => { return backPressPromise; }
            );
        }

        /// <summary>
        /// Created once per widget instance and returned by onWillPop on every back press, so all
        /// back presses share this same promise object rather than each getting a new one.
        /// </summary>
        private readonly Promise<bool> backPressPromise = new Promise<bool>(true);
    }

}
