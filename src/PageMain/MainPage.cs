/*
 * Builds the main screen: a row with a status bar, a 60-pixel gradient sidebar of menu buttons and
 * the main content, with a floating audio button stacked over the bottom-right corner. The state
 * starts an IntentMontior when it is initialised and stops it on dispose, and it requests the
 * Protocol dialog unless the "PROTOCOL" preference equals 1. Pressing back opens an exit dialog
 * whose buttons quit the application or pop the top route. The logo button opens a parent check,
 * where ParentCheckUtil holds two random operands and up to two typed digits, the dialog edits
 * them through setState, and a correct product opens the parent route.
 */
using System.Collections.Generic;
using Common;
using Internet;
using RSG;
using UnityEngine;

using UnityEngine.SceneManagement;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.ui;
using Color = Unity.UIWidgets.ui.Color;
using Rect = Unity.UIWidgets.ui.Rect;
using Img = Unity.UIWidgets.widgets.Image;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.rendering;
 
namespace PageMain
{
    /// <summary>
    /// Stateful shell for the main screen. All of its behaviour lives in _StateBody and the nested
    /// widgets below, which are private to MainPage.
    /// </summary>
    public class MainPage : StatefulWidget
    {
        /// <summary>
        /// createState makes one of these per MainPage element, and the framework keeps it across
        /// rebuilds, so the fields below keep their values between build calls.
        /// </summary>
        private class _StateBody : State<MainPage>
        {
            private bool _ChildScrollable;
            /// <summary>
            /// Public and null at construction, so initState creates and starts a monitor unless
            /// one was assigned before initState ran; dispose stops whichever instance is held
            /// here.
            /// </summary>
            public IntentMontior monitor= null;

            /// <summary>
            /// One promise is created per state. Every onWillPop call returns it, and both
            /// exit-dialog buttons call Done on this same instance.
            /// </summary>
            private readonly Promise<bool> backPressPromise = new Promise<bool>(true);

            /// <summary>
            /// Runs once when the state is inserted into the tree, before the first build.
            /// </summary>
            public override void initState()
            {   
                // The base call comes first so the framework's own setup is finished before the
                // monitor starts or a dialog is requested.
                base.initState();
                // 开启管理器
                if (monitor == null)
                {
                    // Created and started together, so a monitor held by this state has always had
                    // start called on it by this method.
                    monitor = new IntentMontior();
                    monitor.start();
                }
                
                // PlayerPrefs.GetInt returns 0 for a missing key, so on a first run, or with any
                // stored value other than 1, the Protocol dialog is requested on every startup;
                // this method only reads the key and never writes it.
                if (PlayerPrefs.GetInt("PROTOCOL") != 1)
                {   
                    // Passes false for the flag that the exit and parent-check dialogs set to
                    // true, and builds a new Protocol widget in the builder.
                    DialogUtils.showDialog(
                        context, false, 
                        buildContext => new Protocol()
                    );
                }
            }

            /// <summary>
            /// Runs when the state is removed from the tree for good.
            /// </summary>
            public override void dispose()
            {   
                // The base dispose runs before the monitor is stopped, the reverse of the order
                // used in initState.
                base.dispose();
                // 关闭管理器
                if (monitor != null)
                {
                    // Only stops the monitor. The field still references it afterwards, so the
                    // null check in initState would not create a replacement if that check ran
                    // again on this state.
                    monitor.stop();
                }
            }
            

            /// <summary>
            /// WillPopScope wraps the whole page so back navigation goes through onWillPop. The
            /// sidebar column spaces the logo button and the listen, pbook and mine menu entries
            /// evenly down its height.
            /// </summary>
            public override Widget build(BuildContext context)
            {   
                // Stack children paint in list order, so the Row is drawn first and AudioFloatBtn
                // last, on top. Both are non-positioned and aligned to bottomRight, and
                // Overflow.clip cuts off anything drawn outside the stack.
                return new WillPopScope(
                    child: new Stack(
                        alignment: Alignment.bottomRight,
                        fit: StackFit.loose,
                        overflow: Overflow.clip,
                        children: new List<Widget>
                        {
                            new Row(
                                children: new List<Widget>
                                {
                                    new StatusBar(),
                                    new Container(
                                        width: 60,
                                        decoration: new BoxDecoration(
                                            gradient: new LinearGradient(
                                                begin: Alignment.topCenter,
                                                end: Alignment.bottomCenter,
                                                colors: new List<Color>()
                                                {
                                                    CColor.a1,
                                                    CColor.a2
                                                }
                                            )
                                        ),
                                        child: new Column(
                                            mainAxisAlignment: MainAxisAlignment.spaceEvenly,
                                            children: new List<Widget>
                                            {
                                                new MenuWidget(),
                                                new MenuCommon(Routers._page_listen),
                                                new MenuCommon(Routers._page_pbook),
                                                new MenuCommon(Routers._page_mine)
                                            }
                                        )
                                    ),
                                    new MainContent()
                                }
                            ),
                            new AudioPage.AudioFloatBtn()
                        }
                    ),
                    onWillPop: ()=>{
                        // On back press this shows a white 296 by 200 card centred on screen, with
                        // a quit button and a cancel button; the second argument is true here,
                        // unlike the Protocol dialog.
                        DialogUtils.showDialog(context, true, 
                            context1 => new Column(
                                mainAxisAlignment: MainAxisAlignment.center,
                                crossAxisAlignment: CrossAxisAlignment.center,
                                children: new List<Widget>
                                {
                                    new Container(
                                        width: 296,
                                        height: 200,
                                        decoration: new BoxDecoration(
                                            color: Colors.white,
                                            borderRadius: BorderRadius.all(8)
                                        ),
                                        child: new Column(
                                            mainAxisAlignment: MainAxisAlignment.spaceAround,
                                            crossAxisAlignment: CrossAxisAlignment.center,
                                            children: new List<Widget>
                                            {
                                                new Center(
                                                    child: new Text(
                                                        "确定退出魔耳朵？",
                                                        style: new TextStyle(
                                                            color: CColor.a2,
                                                            fontSize: 14
                                                        )
                                                    )
                                                ),
                                                new Row(
                                                    mainAxisAlignment: MainAxisAlignment.spaceAround,
                                                    children: new List<Widget>()
                                                    {
                                                        new GestureDetector(
                                                            child: new Container(
                                                                width: 90,
                                                                height: 30,
                                                                alignment: Alignment.center,
                                                                decoration: new BoxDecoration(
                                                                    borderRadius: BorderRadius.all(13),
                                                                    border: Border.all(CColor.a4)
                                                                ),
                                                                child: new Text(
                                                                    "确定",
                                                                    style: new TextStyle(
                                                                        color: CColor.a4,
                                                                        fontSize: 14
                                                                    )
                                                                )
                                                            ),
                                                            onTap: ()=>{
                                                                // Both buttons call Done on the shared promise
                                                                // before their own action.
                                                                backPressPromise.Done();
                                                                // Application.Quit ends the player. In the Unity
                                                                // editor it is ignored, so there the dialog simply
                                                                // stays open.
                                                                Application.Quit();
                                                                return;
                                                            }
                                                        ),
                                                        new GestureDetector(
                                                            child: new Container(
                                                                width: 90,
                                                                height: 30,
                                                                alignment: Alignment.center,
                                                                decoration: new BoxDecoration(
                                                                    borderRadius: BorderRadius.all(13),
                                                                    color: CColor.a2
                                                                ),
                                                                child: new Text(
                                                                    "取消",
                                                                    style: new TextStyle(
                                                                        color: CColor.a9,
                                                                        fontSize: 14
                                                                    )
                                                                )
                                                            ),
                                                            onTap: ()=>{
                                                                // The same Done call as the quit button makes, on
                                                                // the same promise instance.
                                                                backPressPromise.Done();
                                                                // Uses MainPage's build context captured from build,
                                                                // not the dialog's context1. It therefore pops
                                                                // whatever route is topmost on the navigator found
                                                                // from the page's context.
                                                                Navigator.of(context).pop();
                                                                return;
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
                        // The field itself is returned rather than a new promise, so every back
                        // press hands the framework the same instance.
                        return backPressPromise;
                    }
                    
                );
            }
        }

        /// <summary>
        /// Creates a fresh _StateBody per element; the framework keeps it while MainPage rebuilds.
        /// </summary>
        public override State createState() => new _StateBody();
        
        //菜单
        private static Widget buildMenuItem(string text, string pic)
        {
            // Only draws a 30 by 30 icon from the pic asset above a white 12-point label. This
            // GestureDetector has no onTap, so taps are handled by the detector StateMenuCommon
            // wraps around it.
            return new GestureDetector(
                child: new Column(
                    children: new List<Widget>
                    {   
                        Img.asset(pic, width: 30, height: 30),
                        new Text(
                            text,
                            style: new TextStyle(
                                color: Colors.white,
                                fontSize: 12
                            )
                        )
                    }
                )
            );
        }

        /// <summary>
        /// Parameterless constructor, so MainPage is built without a key.
        /// </summary>
        public MainPage() : base()
        {
        }

        /// <summary>
        /// The logo at the top of the sidebar, with a 36-pixel bottom margin; tapping it opens the
        /// parent-check dialog.
        /// </summary>
        private class MenuWidget : StatelessWidget
        { 
            /// <summary>
            /// context1 is this widget's own context. It is used to show the dialog and is captured
            /// by the tap closure.
            /// </summary>
            public override Widget build(BuildContext context1)
            {   
                return new GestureDetector(
                    child: new Container(
                        margin: EdgeInsets.only(bottom:36),
                        child: Img.asset("ic_log", width: 42, height: 42)
                    ),
                    onTap: () => {
                        // Each time the builder lambda runs, it constructs a new
                        // StateParentCheckDialog, and with it a new ParentCheckUtil with freshly
                        // drawn operands.
                        DialogUtils.showDialog(context1, true,
                            buildContext => new StateParentCheckDialog()
                        );
                    }
                );
            }
        }

        /// <summary>
        /// Widget half of the parent-check dialog. It owns the ParentCheckUtil and hands it to its
        /// state on creation.
        /// </summary>
        class StateParentCheckDialog : StatefulWidget
        {
            /// <summary>
            /// A field initialiser, so each widget instance gets its own util, and the util's
            /// constructor draws its random operands.
            /// </summary>
            public ParentCheckUtil parentCheckUtil = new ParentCheckUtil();
            /// <summary>
            /// Passes the util by reference, so the widget and its state share one object that
            /// setState calls mutate in place.
            /// </summary>
            public override State createState() => new ParentCheckDialog(parentCheckUtil);
        }

        /// <summary>
        /// Shows "A X B =" above two underlined answer slots with a delete icon, a 2-by-5 number
        /// pad and a confirm button. Every edit goes through setState so that the slots redraw.
        /// </summary>
        class ParentCheckDialog : State<StateParentCheckDialog>
        {   
            /// <summary>
            /// The same instance as the widget's field. The state works on this reference and never
            /// reads widget.parentCheckUtil.
            /// </summary>
            ParentCheckUtil parentCheckUtil;
            public ParentCheckDialog(ParentCheckUtil pcUtil)
            {
                parentCheckUtil = pcUtil;
            }
            /// <summary>
            /// The card is 372 by 244. Its middle row holds the question and slots on the left and
            /// the keypad on the right, with the title above and the confirm button below.
            /// </summary>
            public override Widget build(BuildContext context)
            {
                return new Column(
                    mainAxisAlignment: MainAxisAlignment.center,
                    crossAxisAlignment: CrossAxisAlignment.center,
                    children: new List<Widget>
                    {
                        new Container(
                            width: 372,
                            height: 244,
                            decoration: new BoxDecoration(
                                color: Colors.white,
                                borderRadius: BorderRadius.all(8)
                            ),
                            child: new Column(
                                mainAxisAlignment: MainAxisAlignment.spaceEvenly,
                                crossAxisAlignment: CrossAxisAlignment.center,
                                children: new List<Widget>()
                                {
                                    new Container(
                                        margin: EdgeInsets.only(top:18,bottom:18),
                                        child: new Text(
                                            "仅供家长确认",
                                            style: new TextStyle(
                                                color: CColor.a2,
                                                fontSize: 15
                                            )
                                        )
                                    ),
                                    new Row(
                                        mainAxisAlignment: MainAxisAlignment.spaceAround,
                                        children: new List<Widget>()
                                        {
                                            new Column(
                                                mainAxisAlignment: MainAxisAlignment.center,
                                                children: new List<Widget>()
                                                {
                                                    new Container(
                                                        child: new Row(
                                                            mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                                            children: new List<Widget>()
                                                            {
                                                                new Container(
                                                                    width: 28,
                                                                    height: 30,
                                                                    child: new Text(
                                                                        parentCheckUtil.firstNum,
                                                                        style: new TextStyle(
                                                                            color: CColor.a2,
                                                                            fontSize: 22
                                                                        )
                                                                    )
                                                                ),
                                                                new Container(
                                                                    width: 28,
                                                                    height: 30,
                                                                    child: new Text(
                                                                        "X",
                                                                        style: new TextStyle(
                                                                            color: CColor.a2,
                                                                            fontSize: 22
                                                                        )
                                                                    )
                                                                ),
                                                                new Container(
                                                                    width: 28,
                                                                    height: 30,
                                                                    child: new Text(
                                                                        parentCheckUtil.secondNum,
                                                                        style: new TextStyle(
                                                                            color: CColor.a2,
                                                                            fontSize: 22
                                                                        )
                                                                    )
                                                                ),
                                                                new Text(
                                                                    "=",
                                                                    style: new TextStyle(
                                                                        color: CColor.a2,
                                                                        fontSize: 22
                                                                    )
                                                                )
                                                            }
                                                        )
                                                    ),
                                                    new Container(
                                                        child: new Row(
                                                            mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                                            children: new List<Widget>()
                                                            {
                                                                new Container(
                                                                    width: 25,
                                                                    height: 30,
                                                                    margin: EdgeInsets.only(right:6),
                                                                    decoration: new BoxDecoration(
                                                                        border: new Border(
                                                                            bottom: new BorderSide(
                                                                                color: CColor.a2,
                                                                                width: 1,
                                                                                style: BorderStyle.solid
                                                                            )
                                                                        )
                                                                    ),
                                                                    child: new Text(
                                                                        parentCheckUtil.result_1,
                                                                        style: new TextStyle(
                                                                            color: CColor.a2,
                                                                            fontSize: 22
                                                                        ),
                                                                        textAlign: TextAlign.center
                                                                    )
                                                                ),
                                                                new Container(
                                                                    width: 28,
                                                                    height: 30,
                                                                    margin: EdgeInsets.only(left:6,right:6),
                                                                    decoration: new BoxDecoration(
                                                                        border: new Border(
                                                                            bottom: new BorderSide(
                                                                                color: CColor.a2,
                                                                                width: 1,
                                                                                style: BorderStyle.solid
                                                                            )
                                                                        )
                                                                    ),
                                                                    child: new Text(
                                                                        parentCheckUtil.result_2,
                                                                        style: new TextStyle(
                                                                            color: CColor.a2,
                                                                            fontSize: 22
                                                                        ),
                                                                        textAlign: TextAlign.center
                                                                    )
                                                                ),
                                                                new GestureDetector(
                                                                    child: Img.asset("ic_reput", width:20, height:20),
                                                                    onTap: ()=>{
                                                                        // Removes the most recently typed digit, because
                                                                        // resetResult clears result_2 before result_1; with
                                                                        // both slots empty nothing changes.
                                                                        setState(()=>{
                                                                            // Runs inside setState so the cleared slot is
                                                                            // redrawn on the next frame.
                                                                            parentCheckUtil.resetResult();
                                                                        });
                                                                    }
                                                                )
                                                            }
                                                        )
                                                    )
                                                }
                                            ),
                                            new Column(
                                                mainAxisAlignment: MainAxisAlignment.center,
                                                children: new List<Widget>
                                                {
                                                    new Row(
                                                        children: new List<Widget>()
                                                        {
                                                            buildNumItem("1"),
                                                            buildNumItem("2"),
                                                            buildNumItem("3"),
                                                            buildNumItem("4"),
                                                            buildNumItem("5"),
                                                        }
                                                    ),
                                                    new Row(
                                                        children: new List<Widget>()
                                                        {
                                                            buildNumItem("6"),
                                                            buildNumItem("7"),
                                                            buildNumItem("8"),
                                                            buildNumItem("9"),
                                                            buildNumItem("0"),
                                                        }
                                                    )
                                                }
                                            )
                                        }
                                    ),
                                    new GestureDetector(
                                        child: new Container(
                                            width: 90,
                                            height: 26,
                                            margin: EdgeInsets.only(top:24, bottom:24),
                                            alignment: Alignment.center,
                                            decoration: new BoxDecoration(
                                                borderRadius: BorderRadius.all(4),
                                                color: CColor.a2
                                            ),
                                            child: new Text(
                                                "确定",
                                                style: new TextStyle(
                                                    color: Colors.white,
                                                    fontSize: 14
                                                ),
                                                textAlign: TextAlign.center
                                            )
                                        ),
                                        onTap: ()=>{
                                            // checkResult decides the outcome. On a wrong answer
                                            // nothing happens: the digits stay in place and the
                                            // operands are not redrawn.
                                            if (parentCheckUtil.checkResult())
                                            {
                                                // pop runs before push, so the top route on the
                                                // navigator reached from the dialog's context is
                                                // removed first. The parent page then takes its
                                                // place rather than stacking above it.
                                                Navigator.of(context).pop();
                                                Navigator.of(context).push(Routers._page_parent.route);
                                            }
                                        }
                                    )
                                }
                            )
                        )
                    }
                );
            }

            /// <summary>
            /// Builds one round 30-pixel key with a 3-pixel margin. The closure captures num, so
            /// each key passes its own digit string.
            /// </summary>
            private Widget buildNumItem(string num)
            {   
                return new GestureDetector(
                    child: new Container(
                        width: 30,
                        height: 30,
                        margin: EdgeInsets.all(3),
                        alignment: Alignment.center,
                        decoration: new BoxDecoration(
                            color: CColor.a2,
                            shape: BoxShape.circle
                        ),
                        child: new Text(
                            num,
                            style: new TextStyle(
                                color: Colors.white,
                                fontSize: 16
                            ),
                            textAlign: TextAlign.center
                        )
                    ),
                    onTap: ()=>{
                        // setResult fills result_1 and then result_2, and ignores taps once both
                        // are set. For example, taps on 5, 6 and 7 leave result_1 as "5" and
                        // result_2 as "6".
                        setState(()=>{
                            parentCheckUtil.setResult(num);
                        });
                    }
                );
            }
        }
        //随机数
        class ParentCheckUtil
        {   
            /// <summary>
            /// Operands and answer slots are kept as strings because the dialog renders them
            /// directly. The "1" and "2" defaults are replaced by randNum in the constructor before
            /// anything reads them.
            /// </summary>
            public string firstNum {get;set;} = "1";
            public string secondNum {get;set;} = "2";
            /// <summary>
            /// An unfilled slot holds the empty string, and setResult, resetResult and checkResult
            /// test each slot with Equals against it.
            /// </summary>
            public string result_1 {get;set;} = "";
            public string result_2 {get;set;} = "";
            /// <summary>
            /// Each util has its own Random, created with the parameterless constructor.
            /// </summary>
            System.Random random = new System.Random();
            public ParentCheckUtil()
            {
                // Draws the operands immediately, so the dialog never renders the defaults.
                randNum();
            }

            /// <summary>
            /// Random.Next excludes its upper bound, so each operand is 0 through 8. The product
            /// therefore ranges from 0 to 64, which is at most two digits and matches the two
            /// answer slots.
            /// </summary>
            public void randNum()
            {   
                firstNum = random.Next(0,9).ToString();
                secondNum = random.Next(0,9).ToString();
            }

            /// <summary>
            /// Fills the first free slot, left to right; a third digit is dropped without any
            /// change.
            /// </summary>
            public void setResult(string num)
            {   
                // result_1 is checked first, so the tens slot is always filled before the units
                // slot.
                if (result_1.Equals(""))
                {
                    result_1 = num;
                    return;
                }
                if (result_2.Equals(""))
                {
                    result_2 = num;
                    return;
                }
            }

            /// <summary>
            /// Acts like a backspace, clearing only the last filled slot; two presses empty both
            /// slots.
            /// </summary>
            public void resetResult()
            {   
                // result_2 is tested first because setResult only fills it after result_1, so a
                // set result_2 is always the newest digit.
                if (!result_2.Equals(""))
                {
                    result_2 = "";
                    return;
                }
                if (!result_1.Equals(""))
                {
                    result_1 = "";
                    return;
                }
            }

            /// <summary>
            /// Turns the slots into a number and compares it with the product of the operands. No
            /// digits count as 0, one digit counts as itself, and two digits count as tens and
            /// units. For example, operands 7 and 8 give 56, so "5" then "6" gives 5*10+6=56 and
            /// passes, while "5" alone gives 5 and fails.
            /// </summary>
            public bool checkResult()
            {
                int total = 0;
                if (result_2.Equals(""))
                {   
                    // With both slots empty the total stays 0, which passes whenever either
                    // operand is 0.
                    if (result_1.Equals(""))
                    {
                        total = 0;
                    }
                    else
                    {
                        // A single digit in result_1 stands alone. For example, operands 2 and 3
                        // expect 6, so entering only 6 passes.
                        total = int.Parse(result_1);
                    }
                }
                else if (result_1.Equals(""))
                {
                    total = int.Parse(result_1);
                }
                else
                {
                    // With two digits, the first is tens and the second is units; "0" then "6"
                    // gives 6, so a leading zero is accepted too.
                    total = int.Parse(result_1)*10 + int.Parse(result_2);
                }
                // The operands are parsed again on every check; they are single-digit strings
                // written by randNum.
                if (total == int.Parse(firstNum)*int.Parse(secondNum))
                {
                    return true;
                }
                return false;
            }
            
        }

        /// <summary>
        /// A sidebar button for one Page. The Page supplies the label (name), the icon asset
        /// (cover) and the route pushed on tap.
        /// </summary>
        private class MenuCommon : StatefulWidget
        {   
            public Page page;

            /// <summary>
            /// The page is stored as given; build later reads page.name, page.cover and page.route
            /// from it.
            /// </summary>
            public MenuCommon(Page page):base()
            {   
                this.page = page;
            }

            public override State createState()
            {
                // Hands the page to the state when the state is created.
                return new StateMenuCommon(page);
            }
        }

        /// <summary>
        /// Reads the Page captured at creation rather than widget.page. If MainPage rebuilds a
        /// MenuCommon at the same position with a different page, this state still shows and opens
        /// the first one.
        /// </summary>
        private class StateMenuCommon : State<MenuCommon>
        {   
            private Page page;
            public StateMenuCommon(Page page)
            {   
                this.page = page;
            }
            public override Widget build(BuildContext context)
            {
                // Wraps buildMenuItem's column, which has no tap handler of its own, in the
                // detector that handles the tap.
                return new GestureDetector(
                    child: buildMenuItem(page.name,page.cover),
                    onTap: ()=>{
                        // Pushes page.route onto the navigator found from this context, leaving
                        // MainPage below it.
                        Navigator.of(context).push(page.route);
                    }
                );
            }
        }
    }
}
