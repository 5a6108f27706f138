/*
 * Shows a two-tab collection screen whose header has a back arrow, a title, the tab bar and an
 * edit/done action, and floats an audio button over the bottom-right corner. One TabController
 * drives both the TabBar and the TabBarView. The page widgets are created once and kept, so each
 * page's edit flag survives rebuilds and tab switches. The local isEditMode only mirrors the
 * selected page's flag: the controller listener re-reads it when the tab changes, and onActions
 * toggles the page and then re-reads it.
 */
using Unity.UIWidgets.scheduler;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.painting;
using UnityEngine;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.material;
using Unity.UIWidgets.rendering;
using System.Collections.Generic;
using Unity.UIWidgets.gestures;
using Image = Unity.UIWidgets.widgets.Image;
using TextStyle = Unity.UIWidgets.painting.TextStyle;

namespace PageCollect
{
    class StateCollect : SingleTickerProviderStateMixin<Collect>
    {
        /// <summary>
        /// Starts at 0, so the controller built in initState opens on the first tab.
        /// </summary>
        private int _currentIndex;
        private TabController _controller;
        /// <summary>
        /// Decides which of the two Offstage children in CreateActions is visible: false shows the
        /// edit icon, true shows the done text.
        /// </summary>
        private bool isEditMode;
        private PageItemAlbum pageItemAlbum;
        private PageItemAudio pageItemAudio;
        private PageItemPB pageItemPB;
        
        public override void initState()
        {
            base.initState();
            // Made once here rather than in build, so CreatePages hands the same instances to the
            // TabBarView every time and their edit flags are not reset.
            pageItemAlbum=new PageItemAlbum();
            pageItemAudio=new PageItemAudio();
            pageItemPB=new PageItemPB();
            // Length 2 has to match the two tabs from CreateTabs and the two pages from
            // CreatePages, because the TabBar and TabBarView share this one controller.
            _controller = new TabController(
                _currentIndex,
                vsync: this,
                length: 2
            );
            // Example: swiping to the second tab sets _currentIndex to 1 and copies
            // pageItemAudio's flag, so the header action shows that page's state rather than the
            // album's.
            _controller.addListener(() =>
            {
                setState(() =>
                {
                    _currentIndex = _controller.index;
                    if(_currentIndex==0)
                    {
                        isEditMode = pageItemAlbum.GetIsEditMode();
                    }else if(_currentIndex==1)
                    {
                        isEditMode = pageItemAudio.GetIsEditMode();
                    }
                });
            });
        }

        public override void dispose()
        {
            // Disposed before base.dispose, which is where the ticker mixin checks its tickers.
            _controller.dispose();
            base.dispose();
        }

        public override Widget build(BuildContext context)
        {


            // Children paint in order, so AudioFloatBtn, being last, sits above the whole scaffold
            // at the bottom-right corner.
            return new Stack(
            alignment: Alignment.bottomRight,
            children: new List<Widget>
                {
                    new DefaultTabController(
                length: 2,
                initialIndex: 0,
                child: new Scaffold(
                appBar: new PreferredSize(
                    child:
                    new Row(
                    mainAxisAlignment: MainAxisAlignment.spaceBetween,
                    children: new List<Widget>
                    {
                        new Row(
                        children: new List<Widget>
                        {
                            new GestureDetector(
                            child: new Container(
                                padding: EdgeInsets.only(16, 0, 8, 0),
                                child: Image.asset("ic_arrow_gray", width:24, height:24)
                            ),
                            onTap: () =>
                            {
                                // Leaves the whole collection screen by popping the route that
                                // holds it.
                                Navigator.of(context).pop();
                            }),
                            new Text("我的收藏", style: new TextStyle(color: Common.CColor.a4,fontSize: 14, decoration: TextDecoration.none))
                        }
                    ),
                    new Container(
                        padding: EdgeInsets.only(24, 8, 24, 8),
                        child: CreateTabs()
                    ),
                    CreateActions()
                    }
                ),
                    preferredSize: new Size(1920, 42)),
                body: new TabBarView(       
                    controller: _controller,
                    children: CreatePages()
                ))),
                new AudioPage.AudioFloatBtn()
                }
            );

        }

        private Widget CreateTabs()
        {
            List<string> tabTitles = new List<string> { "歌单", "歌曲"};
            List<Widget> tabList = new List<Widget>();
            // The bound of 2 matches tabTitles, so adding a tab means changing this bound, the
            // controller length and CreatePages together.
            for (int i = 0; i < 2; i++)
            {
                tabList.Add(
                    new Container(
                        width: null,
                        height: 36,
                        padding: EdgeInsets.only(8, 0, 8, 0),
                        child: new Center(
                            child: new Text(
                                tabTitles[i],
                                style: new TextStyle(color: Common.CColor.a3,fontSize: 15, decoration: TextDecoration.none)
                                )
                        )
                    )
                );
            }
            TextStyle labelStyle = new TextStyle(fontSize: 15);
            

            // Scrollable tabs take the width of their labels instead of splitting the row evenly,
            // which keeps them compact between the title and the action.
            return new TabBar(
                tabs: tabList,
                controller: _controller,
                isScrollable: true,
                indicatorColor: Common.CColor.a5,
                indicatorWeight: 2,
                labelStyle: labelStyle,
                labelColor: Common.CColor.a5,
                unselectedLabelColor: Common.CColor.a6);
        }

        /// <summary>
        /// The order here fixes the index meaning used by the listener and onActions: 0 is the
        /// album page and 1 is the audio page.
        /// </summary>
        private List<Widget> CreatePages()
        {
            List<Widget> list=new List<Widget>();
            list.Add(pageItemAlbum);
            list.Add(pageItemAudio);
            return list;

        }

        private Widget CreateActions()
        {
            // Both GestureDetectors call onActions, so a tap toggles the mode whichever of them is
            // showing.
            return new Container(
                width: null,
                height: null,
                padding: EdgeInsets.only(0, 0, 16, 0),
                child: new Stack(
                    alignment: Alignment.center,
                    children: new List<Widget>
                    {
                        new Offstage(
                        offstage: isEditMode,
                        child: new GestureDetector(
                            child: Image.asset("ic_edit",width: 24, height: 24),
                            onTap: ()=> 
                            {
                                onActions();
                            }
                        )),
                        new Offstage(
                        offstage: !isEditMode,
                        child: new GestureDetector(
                            child: new Text("完成", style: new TextStyle(color: Common.CColor.a3,fontSize: 14, decoration: TextDecoration.none), textAlign:TextAlign.center),
                            onTap: ()=> 
                            {
                                onActions();
                            }
                        )),
                    }
                )
            );
        }

        /// <summary>
        /// Toggles the selected page first and then copies that page's flag back inside setState,
        /// so the button swap follows the page's own value. Example: on tab 0 with isEditMode
        /// false, tapping the edit icon flips the album's flag to true, isEditMode becomes true,
        /// the icon goes offstage and the done text appears.
        /// </summary>
        void onActions()
        {
            if(this._currentIndex==0)
            {
                // Must run before the read in setState, or isEditMode would pick up the old value.
                this.pageItemAlbum.updateEditState();
                setState(()=>
                {
                    isEditMode=pageItemAlbum.GetIsEditMode();
                });

            }else if(this._currentIndex==1)
            {
                this.pageItemAudio.updateEditState();
                setState(()=>
                {
                    isEditMode=pageItemAudio.GetIsEditMode();
                });
            }else if(this._currentIndex==2)
            {
                this.pageItemPB.updateEditState();
                setState(()=>
                {
                    isEditMode=pageItemPB.GetIsEditMode();
                });
            }
        }
        
    }

}
