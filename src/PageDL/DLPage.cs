/*
 * Builds a downloads screen with two tabs, songs and picture books, under a custom header that
 * holds a back arrow, a title, the tab bar and an edit/done action, and lays a floating audio
 * button over the bottom-right corner. StateDLPage creates the two page widgets and a two-tab
 * TabController once in initState. The tab bar and the tab view share that controller, so their
 * indexes 0 and 1 must match the order in CreatePages. The header's edit flag is a copy of the
 * showing page's flag. A tap on the action asks the page at the current index to toggle its flag,
 * and then the header reads the flag back. Switching tabs reads the new page's flag, so the header
 * follows whichever page is showing.
 */
using System.Collections.Generic;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.gestures;
using FontStyle = Unity.UIWidgets.ui.FontStyle;
using Image = Unity.UIWidgets.widgets.Image;
using EdgeInsets = Unity.UIWidgets.painting.EdgeInsets;

namespace PageDL
{
    /// <summary>
    /// Holds no data of its own; createState returns a new StateDLPage, which keeps the controller,
    /// the pages and the edit flag.
    /// </summary>
    public class DLPage : StatefulWidget
    {
        public override State createState()
        {
            return new StateDLPage();
        }
    }

    /// <summary>
    /// SingleTickerProviderStateMixin supplies the one ticker that the TabController animation
    /// needs, which is why this state is passed as vsync; the mixin allows only one ticker, so a
    /// second animated controller here would need a different mixin.
    /// </summary>
    class StateDLPage : SingleTickerProviderStateMixin<DLPage>
    {
        /// <summary>
        /// Mirror of the showing page's edit flag, used only to choose between the edit icon and
        /// the done text; the pages keep the flags that updateEditState changes.
        /// </summary>
        bool isEditMode = false;
        /// <summary>
        /// Drives both the TabBar and the TabBarView; it is created in initState and disposed in
        /// dispose.
        /// </summary>
        TabController _controller;
        /// <summary>
        /// Selected tab: 0 is the song page and 1 is the picture-book page. The listener and
        /// onActions branch on it, and any other value matches neither branch, so nothing happens.
        /// </summary>
        int _currentIndex = 0;

        /// <summary>
        /// Created once and reused in every build, so the tab view gets the same widget objects
        /// each time and this state can call their methods directly.
        /// </summary>
        DLAudioItem pageAudio;
        DLPBItem pagePB;

        public override void initState()
        {
            base.initState();

            pageAudio = new DLAudioItem();
            pagePB = new DLPBItem();

            // initialIndex comes from _currentIndex, which is still 0, so the first tab shown
            // matches the index that onActions reads before any switch; length 2 matches the two
            // labels from CreateTabs and the two pages from CreatePages.
            _controller = new TabController(length: 2, vsync: this, initialIndex: _currentIndex);
            // Keeps _currentIndex and the header flag in step with the controller, whether the tab
            // changed by a tap on the bar or a swipe in the view. Example: if the song page
            // reports edit mode and the picture-book page does not, moving to index 1 sets
            // isEditMode false and the header shows the edit icon; moving back to index 0 reads
            // true again.
            _controller.addListener(() =>
            {
                setState(() =>
                {
                    // Both values are set inside setState so the rebuilt header gets the new index
                    // and flag together; repeated notifications just reassign the same values.
                    _currentIndex = _controller.index; 
                    if (_currentIndex == 0)
                    {
                        isEditMode = pageAudio.GetIsEditMode();
                    }
                    else if (_currentIndex == 1)
                    {
                        isEditMode = pagePB.GetIsEditMode();
                    }
                });
            });
        }

        public override void dispose()
        {
            // The controller is disposed before base.dispose, which checks that its ticker has
            // stopped; it is owned by this state and created in initState.
            _controller.dispose();
            base.dispose();
        }

        /// <summary>
        /// Runs again after each setState here; the controller and the page widgets are fields, so
        /// a rebuild does not reset the selected tab or swap the page objects.
        /// </summary>
        public override Widget build(BuildContext context)
        {
            // The floating audio button comes last in children, so it paints above the whole
            // scaffold, anchored bottom-right by the stack alignment.
            return new Stack(
                alignment: Alignment.bottomRight,
                fit: StackFit.loose,
                overflow: Overflow.clip,
                children: new List<Widget> {
                    new DefaultTabController(
                    length : 3,
                    initialIndex : 0,
                    child: new Scaffold(
                        appBar: new PreferredSize(
                            child: new Row(
                                mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                mainAxisSize: MainAxisSize.max,
                                crossAxisAlignment: CrossAxisAlignment.center,
                                verticalDirection: VerticalDirection.down,
                                children: new List<Widget> {
                                    new Row(
                                        mainAxisAlignment: MainAxisAlignment.start,
                                        mainAxisSize: MainAxisSize.max,
                                        crossAxisAlignment: CrossAxisAlignment.center,
                                        verticalDirection: VerticalDirection.down,
                                        children: new List<Widget> {
                                            new GestureDetector(
                                                child: new Container(
                                                    margin: EdgeInsets.only(16, 0, 8, 0),
                                                    child: Image.asset(
                                                        "ic_arrow_gray",
                                                        width: 24,
                                                        height: 24
                                                    )
                                                ),
                                                onTap: () =>
                                                {
                                                    // The back arrow leaves this screen by popping the
                                                    // route that showed it.
                                                    Navigator.of(context).pop();
                                                }
                                            ),
                                            new Text(
                                                data: "我的下载",
                                                key: null,
                                                style: new TextStyle(
                                                    inherit: true,
                                                    color: Common.CColor.a4,
                                                    background: null,
                                                    fontSize: 14f,
                                                    fontWeight: null,
                                                    fontStyle: null,
                                                    letterSpacing: null,
                                                    wordSpacing: null,
                                                    textBaseline: null,
                                                    height: null,
                                                    foreground: null,
                                                    decoration: TextDecoration.none,
                                                    decorationColor: null,
                                                    decorationStyle: null,
                                                    decorationThickness: null,
                                                    debugLabel: null,
                                                    fontFamily: null,
                                                    fontFamilyFallback: null
                                                ),
                                                strutStyle: null,
                                                textAlign: null,
                                                overflow: null,
                                                softWrap: null
                                            )
                                        }
                                    ),
                                    new Container(
                                        margin: EdgeInsets.only(24, 8, 24, 8),
                                        child: CreateTabs()
                                    ),
                                    CreateActions(),
                                }
                            ),
                            preferredSize: new Size(
                                1920,
                                42
                            )
                        ),
                        body: new TabBarView(
                            key: null,
                            children: CreatePages(),
                            controller: _controller,
                            physics: null,
                            dragStartBehavior: DragStartBehavior.start
                        ),
                        floatingActionButton: null,
                        floatingActionButtonLocation: null,
                        floatingActionButtonAnimator: null,
                        persistentFooterButtons: null,
                        drawer: null,
                        endDrawer: null,
                        bottomNavigationBar: null,
                        bottomSheet: null,
                        backgroundColor: null,
                        resizeToAvoidBottomPadding: null,
                        resizeToAvoidBottomInset: null,
                        primary: true,
                        drawerDragStartBehavior: DragStartBehavior.start
                    )
                ),
                new AudioPage.AudioFloatBtn(),              
            }
            );
        }

        /// <summary>
        /// Builds the tab bar with two fixed labels, songs at index 0 and picture books at index 1,
        /// in the same order as CreatePages. The bar shares _controller with the tab view, so
        /// tapping a label switches the page and fires the listener set in initState.
        /// </summary>
        Widget CreateTabs()
        {
            List<string> strings = new List<string>();
            strings.Add("歌曲");
            strings.Add("绘本");

            List<Widget> listTab = new List<Widget>();

            // The bound 2 must match both the label list and the controller length; a higher bound
            // would index past the end of strings.
            for (var i = 0; i < 2; i++)
            {
                listTab.Add(
                    new Container(
                        width: null,
                        height: 32,
                        margin: EdgeInsets.only(8, 0, 8, 0),
                        alignment: null,
                        child: new Center(
                            child: new Text(
                                data: strings[i],
                                key: null,
                                style: new TextStyle(
                                    inherit: true,
                                    color: Common.CColor.a3,
                                    background: null,
                                    fontSize: 15f,
                                    fontWeight: null,
                                    fontStyle: null,
                                    letterSpacing: null,
                                    wordSpacing: null,
                                    textBaseline: null,
                                    height: null,
                                    foreground: null,
                                    decoration: TextDecoration.none,
                                    decorationColor: null,
                                    decorationStyle: null,
                                    decorationThickness: null,
                                    debugLabel: null,
                                    fontFamily: null,
                                    fontFamilyFallback: null
                                ),
                                strutStyle: null,
                                textAlign: null,
                                overflow: null,
                                softWrap: null
                            )
                        )
                    )
                );
            }

            // isScrollable sizes each tab to its label rather than splitting the row's width
            // evenly, which suits a bar placed between other header items.
            return new TabBar(
                key: null,
                tabs: listTab,
                controller: _controller,
                isScrollable: true,
                indicatorColor: Common.CColor.a5,
                indicatorWeight: 2f,
                indicatorPadding: null,
                indicator: null,
                indicatorSize: null,
                labelColor: Common.CColor.a5,
                labelStyle: new TextStyle(
                    inherit: true,
                    color: null,
                    background: null,
                    fontSize: 15,
                    fontWeight: null,
                    fontStyle: null,
                    letterSpacing: null,
                    wordSpacing: null,
                    textBaseline: null,
                    height: null,
                    foreground: null,
                    decoration: null,
                    decorationColor: null,
                    decorationStyle: null,
                    decorationThickness: null,
                    debugLabel: null,
                    fontFamily: null,
                    fontFamilyFallback: null
                ),
                labelPadding: null,
                unselectedLabelColor: Common.CColor.a6,
                unselectedLabelStyle: null,
                dragStartBehavior: DragStartBehavior.start,
                onTap: null
            );
        }

        /// <summary>
        /// The order of this list sets the tab indexes: pageAudio is index 0 and pagePB is index 1,
        /// the same pairing the listener and onActions use.
        /// </summary>
        List<Widget> CreatePages()
        {
            List < Widget > listPage = new List<Widget>();
            listPage.Add(pageAudio);
            listPage.Add(pagePB);

            return listPage;
        }

        /// <summary>
        /// Two Offstage children in one stack swap between the edit icon and the done text
        /// according to isEditMode. Offstage keeps a child in the tree without painting it or
        /// taking taps, so only one of the two is visible and tappable at a time.
        /// </summary>
        Widget CreateActions()
        {
            return new Container(
                child: new Stack(
                    alignment: Alignment.center,
                    fit: StackFit.loose,
                    overflow: Overflow.clip,
                    children: new List<Widget> {
                        new Offstage(
                            offstage: isEditMode,
                            child: new GestureDetector(
                                child: Image.asset(
                                    "ic_edit",
                                    width: 24,
                                    height: 24
                                ),
                                onTap: () =>
                                {
                                    // This icon shows only while isEditMode is false, so the
                                    // toggle in onActions turns edit mode on for the current page.
                                    onActions();

                                }
                            )),

                        new Offstage(
                            offstage: !isEditMode,
                            child: new GestureDetector(
                                child: new Text(
                                    data: "完成",
                                    key: null,
                                    style: new TextStyle(
                                        inherit: true,
                                        color: Common.CColor.a3,
                                        background: null,
                                        fontSize: 14f,
                                        fontWeight: null,
                                        fontStyle: null,
                                        letterSpacing: null,
                                        wordSpacing: null,
                                        textBaseline: null,
                                        height: null,
                                        foreground: null,
                                        decoration: TextDecoration.none,
                                        decorationColor: null,
                                        decorationStyle: null,
                                        decorationThickness: null,
                                        debugLabel: null,
                                        fontFamily: null,
                                        fontFamilyFallback: null
                                    ),
                                    strutStyle: null,
                                    textAlign: TextAlign.center,
                                    overflow: null,
                                    softWrap: null
                                ),
                                onTap: () =>
                                {
                                    // This text shows only while isEditMode is true, so the same
                                    // toggle turns edit mode off.
                                    onActions();

                                }
                            ))
                        }
                ),
                margin: EdgeInsets.only(0, 0, 16, 0)
            );
        }

        /// <summary>
        /// Toggles the edit flag of the page at the current index, then copies that page's flag
        /// into isEditMode inside setState, so the header switches between the icon and the done
        /// text. Example: on the picture-book tab with its flag false, pagePB.updateEditState flips
        /// the flag to true and pushes it to the page's state when there is one; the header then
        /// shows the done text.
        /// </summary>
        private void onActions ()
        {
            if (_currentIndex == 0)
            {
                pageAudio.updateEditState();

                // The flag is read back from the page after the toggle instead of negating the
                // local copy, so the header stays tied to the page's own flag.
                setState(() =>
                    {
                    isEditMode = pageAudio.GetIsEditMode();
                });
            }
            else if (_currentIndex == 1)
            {
                pagePB.updateEditState();

                setState(() =>
                {
                    isEditMode = pagePB.GetIsEditMode();
                });
            }
        }
    }
}
