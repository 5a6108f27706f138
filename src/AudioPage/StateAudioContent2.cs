/*
 * Shows one album's song list: a header with cover, name, description and a VIP tag when the price
 * is positive, then a play-all row with the loaded count, an album collect toggle, and a paged
 * song list whose rows open a small menu for collecting and downloading. initState copies the
 * album from the widget, requests the first page, reads the album's collected state, listens for
 * the list reaching its end to request the next page, and subscribes to the player's playing-item
 * event, which dispose removes again. Each page arrives through getSongs, is passed through
 * Utils._decrypt, deserialized, and appended to datas while page advances. When the album has a
 * positive price and was neither bought nor covered by a subscription, _needPay turns play,
 * collect and download taps into a payment dialog. Playing hands the whole loaded list and a start
 * index to the shared AudioPlayer before pushing the player page.
 */
using System;
using System.Collections.Generic;
using AudioManager;
using Bean;
using Common;
using Data;
using DL;
using Pay;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.service;
using UnityEngine;
using UnityEngine.Networking;
using Color = Unity.UIWidgets.ui.Color;
using Constants = Common.Constants;
using Image = Unity.UIWidgets.widgets.Image;
using Text = Unity.UIWidgets.widgets.Text;
using TextStyle = Unity.UIWidgets.painting.TextStyle;

namespace AudioPage
{
    /// <summary>
    /// State for the album page; it holds the loaded songs, the paging cursor, the index of the
    /// open row menu and the flags that drive the menu icons and the payment gating.
    /// </summary>
    class StateAudioContent2 : State<AudioContent2>
    {
        /// <summary>
        /// Number of the next page to request. It starts at 1 and is incremented only after a page
        /// comes back with at least one song, so a failed or empty response makes the next
        /// end-of-list scroll ask for the same page again.
        /// </summary>
        int page = 1;

        /// <summary>
        /// Songs from every page loaded so far, in arrival order; a song's index here is both the
        /// start index handed to the player and, plus one, the track number shown in its row.
        /// </summary>
        List<Song> datas = new List<Song>();
        /// <summary>
        /// Index of the row whose action menu is open, or -1 when none is; opening another row
        /// overwrites it, so at most one menu is visible at a time.
        /// </summary>
        private int expandItemIndex = -1;


        /// <summary>
        /// Attached to the song ListView; its listener, added in initState, starts loading the next
        /// page.
        /// </summary>
        ScrollController _scrollController = new ScrollController();

        /// <summary>
        /// Album taken from the widget in initState; its id keys the song request, the payment
        /// checks and the collect records, and build shows an error screen instead of the page when
        /// it is null.
        /// </summary>
        FinderItem album;

        /// <summary>
        /// True while a next-page request started by the scroll listener is pending; it shows the
        /// loading-more row, makes further end-of-list notifications return early, and is cleared
        /// by getSongs when the response completes, whatever its result.
        /// </summary>
        bool isLoadingMore = false;

        /// <summary>
        /// Song the shared player reports as current; the row whose song id equals its id is drawn
        /// in the highlight colour.
        /// </summary>
        Song playingItem;

        /// <summary>
        /// Whether the album is in the local collection; used as the starting state of the album
        /// heart TapBox in build.
        /// </summary>
        bool isAlbumCollected = false;
        /// <summary>
        /// Unsubscribes from the player first so the singleton stops calling back into this state,
        /// then disposes the scroll controller and resets the paging fields, the open-row index,
        /// the song list and the album.
        /// </summary>
        public override void dispose()
        {
            AudioPlayer.getInstance().OnPlayingItemChanged -= _OnPlayingItem;
            
            base.dispose();
            _scrollController.dispose();
            this.page = 1;
            this.expandItemIndex = -1;
            this.datas.Clear();
            this.album = null;
        }

        /// <summary>
        /// The album must be assigned before getSongs, checkCollectState and _TipPay, since each of
        /// them reads album.id or album.price.
        /// </summary>
        public override void initState()
        {
            base.initState();
            album = widget.album;
            getSongs();
            checkCollectState();
            // The listener runs on every scroll change; only an offset exactly equal to
            // maxScrollExtent counts as reaching the end of the list.
            _scrollController.addListener(delegate
            {
                if (_scrollController.position.pixels == _scrollController.position.maxScrollExtent)
                {
                    // Stops repeated end-of-list notifications from starting overlapping requests
                    // for the same page.
                    if (isLoadingMore)
                    {
                        return;
                    }
                    // The flag is set before the request so the loading-more row appears and later
                    // notifications return early until getSongs clears it.
                    setState(delegate { isLoadingMore = true; });
                    getSongs();
                }
            });
            // Paired with the removal in dispose; the handler updates playingItem whenever the
            // player switches songs.
            AudioPlayer.getInstance().OnPlayingItemChanged += _OnPlayingItem;
            // The payment flags are computed only here, so they reflect the purchase and
            // subscription state at the moment the page opens.
            _TipPay();
        }

        /// <summary>
        /// Negated in deactivate; while it is true, player notifications are ignored instead of
        /// calling setState.
        /// </summary>
        private bool _Deactivate = false;

        /// <summary>
        /// Sets the gating flags from the album price and the purchase state kept by PayTool.
        /// </summary>
        private void _TipPay()
        {
            // A price of 0 or less skips both checks and leaves _showTry and _needPay at their
            // false defaults, so nothing on the page is gated.
            if (Convert.ToDouble(album.price) > 0)
            {
                // Asks PayTool whether this album id was bought and whether a subscription is
                // active; either one is enough to unlock the album.
                bool isHavePayed = PayTool.GetInstance()._isHavePayed(album.id);
                bool subscripted = PayTool.GetInstance()._isSubscribedState();
                if (isHavePayed || subscripted)
                {
                    // Bought or subscribed: playback, collecting and downloading all proceed
                    // without the dialog.
                    _showTry = false;
                    _needPay = false;
                }
                else
                {
                    // Neither bought nor subscribed: every play, collect and download tap opens
                    // the payment dialog; _showTry is cleared in this branch too, so the trial tag
                    // stays hidden.
                    _showTry = false;
                    _needPay = true;
                }
            }
        }

        /// <summary>
        /// When true, _getTryListen shows the trial tag next to every row.
        /// </summary>
        bool _showTry = false;
        /// <summary>
        /// When true, play, collect and download taps call _showPay and stop.
        /// </summary>
        bool _needPay = false;
        /// <summary>
        /// Download state of the song whose menu was opened last; one flag serves all rows because
        /// only the open row's menu is visible, and it is reloaded each time a menu opens.
        /// </summary>
        bool _Downloaded = false;
        /// <summary>
        /// Collect state of the open row's song, loaded when its menu opens and flipped by the
        /// menu's collect tap.
        /// </summary>
        bool _hearted = false;

        /// <summary>
        /// Opens PayTipDialog with the album name, price and id; callers return right after it, so
        /// the blocked action is not retried when the dialog closes.
        /// </summary>
        void _showPay()
        {
            DialogUtils.showDialog(this.context,
                                   false,
                                   (BuildContext context) =>
                 new PayTipDialog(album.name, album.price, album.id)
            );
        }
        
        /// <summary>
        /// Player callback for a new current song, which the list uses to highlight the matching
        /// row.
        /// </summary>
        void _OnPlayingItem(Song song)
        {
            // The callback arrives from the player rather than from the widget tree, so setState
            // runs inside the window scope provided by WindowProvider.
            using (WindowProvider.of(context).getScope())
            {
                // Skips the update while the state is marked deactivated.
                if (_Deactivate)
                {
                    return;
                }

                setState(delegate
                {
                    playingItem = song;
                });
            }
        }

        /// <summary>
        /// Reads the current item directly from the player so the highlight is right on the first
        /// build, before any change event arrives.
        /// </summary>
        public override void didChangeDependencies()
        {
            base.didChangeDependencies();
            this.playingItem = AudioPlayer.getInstance().getPlayingItem();
        }

        /// <summary>
        /// _Deactivate is negated on each call, so its value alternates between true and false
        /// across successive deactivations.
        /// </summary>
        public override void deactivate()
        {
            base.deactivate();
            this._Deactivate = !_Deactivate;
        }

        /// <summary>
        /// Reads the album's collected flag from the local database by album id and stores it
        /// through setState, so the album heart starts in the matching state.
        /// </summary>
        private async void checkCollectState()
        {
            var state = SqliteHelper.GetInstance().CheckAlbumCollectState(album.id);
            setState(delegate
            {
                isAlbumCollected = state;
            });
        }

        /// <summary>
        /// Both layouts put the floating audio button at the bottom right over the content: an
        /// error message when album is null, otherwise a column with the header, the action row,
        /// the song list and the loading-more row.
        /// </summary>
        public override Widget build(BuildContext context)
        {
            // Error screen shown when the page has no album.
            if (album == null)
            {
                return new Stack(alignment: Alignment.bottomRight,
                  fit: StackFit.loose,
                  overflow: Overflow.clip,
                  children: new List<Widget>()
                    {
                        new Container(
                            color: Color.white,
                            child:new Center(
                                child: new Text(data: "出错啦！！！ 请重试", style : 
                                    new TextStyle(fontSize: 14,color: Color.black)
                                )
                            )
                        )
                        ,
                        new AudioFloatBtn()
                    }
                );
            }
            else
            {
                // Page layout: a 156-high header with back arrow, cover, name and description, an
                // 8-high gap, the play-all and collect row, then the list slot chosen by
                // getListWidget.
                return  new Stack(alignment: Alignment.bottomRight,
                  fit: StackFit.loose,
                  overflow: Overflow.clip,
                  children: new List<Widget>()
                    {
                        new Container(
                            color: Color.white,
                            child:new Column(
                                crossAxisAlignment: CrossAxisAlignment.center,
                                mainAxisAlignment: MainAxisAlignment.start,
                                mainAxisSize: MainAxisSize.max,
                                children: new List<Widget>()
                                {
                                    new Container(
                                        color: CColor.a16 ,
                                        height: 156,
                                        child: new Row(
                                            crossAxisAlignment: CrossAxisAlignment.start,
                                            children:new List<Widget>()
                                            {
                                                new Container(
                                                    padding: EdgeInsets.only(left: 16, top: 16),
                                                    child:
                                                            new GestureDetector(
                                                                child:
                                                                Image.asset("ic_arrow_gray",
                                                                    width: 24,
                                                                    height: 24,
                                                                    colorBlendMode: BlendMode.srcIn
                                                                ),
                                                                onTap: delegate
                                                                {
                                                                    // The back arrow pops this page off the navigator.
                                                                    Navigator.of(context).pop();
                                                                }
                                                            )
                                                ),
                                                new Container(
                                                    padding: EdgeInsets.only(left: 16, top: 16),
                                                    width: 124,
                                                    height: 124,
                                                    child: new Stack(
                                                        alignment: Alignment.topRight,
                                                        fit: StackFit.loose,
                                                        overflow: Overflow.clip,
                                                        children: new List<Widget>()
                                                        {
                                                            new ClipRRect(
                                                                borderRadius: BorderRadius.all(8),
                                                                clipBehavior: Clip.antiAlias,
                                                                child: Image.network(album.pic,
                                                                    width: 124,
                                                                    height: 124,
                                                                    fit: BoxFit.cover
                                                                )
                                                            ),

                                                            new Offstage(
                                                            offstage: !(Convert.ToDouble(album.price) > 0),
                                                            child:Image.asset("ic_vip_tag",
                                                                width: 30,
                                                                height: 20,
                                                                colorBlendMode: BlendMode.srcIn
                                                            )
                                                            )
                                                        }
                                                    )
                                                ),

                                                new Column(mainAxisSize: MainAxisSize.max,
                                                    mainAxisAlignment: MainAxisAlignment.spaceEvenly,
                                                    crossAxisAlignment: CrossAxisAlignment.start,
                                                    children: new List<Widget>()
                                                    {
                                                        new Container(
                                                            padding: EdgeInsets.fromLTRB(16,48,0,12),
                                                            child:new Text(
                                                                data: album.name,
                                                                textAlign : TextAlign.left, 
                                                                overflow : TextOverflow.ellipsis, 
                                                                maxLines : 1, 
                                                                softWrap: false,
                                                                style : new TextStyle(
                                                                    fontSize: 14, 
                                                                    color :CColor.a3
                                                                )
                                                            )
                                                        ), 
                                                        
                                                        
                                                        new Container(
                                                            padding: EdgeInsets.only(left : 16, right : 24, bottom:24),
                                                            child: new Text(
                                                                data: album.desc,
                                                                overflow : TextOverflow.ellipsis,
                                                                softWrap:true,
                                                                maxLines:2,
                                                                style : new TextStyle(
                                                                    fontSize: 12, 
                                                                    color :CColor.a4
                                                                )
                                                            )
                                                        )
                                                    }
                                                )
                                            }

                                        )
                                    ),
                                    new Container(height: 8),
                                    new Row(
                                        mainAxisSize: MainAxisSize.max,
                                        mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                        crossAxisAlignment: CrossAxisAlignment.center,
                                        children: new List<Widget>
                                        {
                                            new Container(
                                                padding: EdgeInsets.only(left: 48),
                                                child:
                                                new GestureDetector(
                                                    child:
                                                    new GestureDetector(
                                                        child:new Row(
                                                        mainAxisSize: MainAxisSize.max,
                                                        mainAxisAlignment: MainAxisAlignment.start,
                                                        crossAxisAlignment: CrossAxisAlignment.center,
                                                        children: new List<Widget> {
                                                            Image.asset("ic_play_all",
                                                                width: 24,
                                                                colorBlendMode: BlendMode.srcIn
                                                            ),
                                                            new Container(
                                                                padding: EdgeInsets.only(left : 4, right : 4),
                                                                child:new Text(
                                                                    data: "播放全部",
                                                                    style : 
                                                                        new TextStyle(
                                                                            fontSize: 14, 
                                                                            color :CColor.a3
                                                                        )
                                                                )
                                                            ),
                                                            new Text(
                                                                data: "(" + datas.Count + ")",
                                                                style : new TextStyle(
                                                                    fontSize: 12, 
                                                                    color :CColor.a6
                                                                )
                                                            )
                                                        }
                                                    )
                                                    ,
                                                            onTap : delegate
                                                            {
                                                                // Play all is gated by payment like every other
                                                                // playback path.
                                                                if (_needPay)
                                                                {
                                                                    _showPay();
                                                                    return;
                                                                }
                                                                // The whole loaded list becomes the playlist, not
                                                                // only the visible rows; setting it before the index
                                                                // makes index 0 refer to this list's first song.
                                                                AudioPlayer.getInstance().setPlayList(datas);
                                                                AudioPlayer.getInstance().setPlayerIndex(0);
                                                                // No arguments are passed to the player page; the
                                                                // playlist and start index are set on the shared
                                                                // AudioPlayer just before the push.
                                                                Navigator.of(context).push(new MaterialPageRoute((BuildContext context1) => 
                                                                    new AudioPlayerContent()
                                                                ));
                                                            }
                                                    )
                                                )
                                            ),
                                            new Row(
                                                mainAxisSize: MainAxisSize.max,
                                                mainAxisAlignment: MainAxisAlignment.start,
                                                crossAxisAlignment: CrossAxisAlignment.center,
                                                children: new List<Widget> {
                                                    new SizedBox(
                                                        width: 24,
                                                        height: 24,
                                                        child: new TapBox(isAlbumCollected, "ic_heart_active","ic_heart_unactive",(isActive)=>{
                                                            // TapBox reports its new state after a tap: true
                                                            // inserts the album into the local collection, false
                                                            // deletes it by id; isAlbumCollected is not changed
                                                            // here and only seeds the TapBox.
                                                            if (isActive)
                                                            {
                                                                SqliteHelper.GetInstance().InsertAlbumItem(album);
                                                            }
                                                            else
                                                            {
                                                                SqliteHelper.GetInstance().DelAlbumItem(album.id);
                                                            }
                                                        })
                                                    ),
                                                    new Container(
                                                        padding: EdgeInsets.only(left : 4, right : 36), 
                                                        child:new Text(
                                                            data: "收藏", style : 
                                                                new TextStyle(
                                                                    fontSize: 12, 
                                                                    color :CColor.a7
                                                                )
                                                        )
                                                    )
                                                }
                                            )
                                        }
                                    ),
                                    getListWidget(),
                                    new Offstage(
                                        offstage: !isLoadingMore,
                                        child: new SizedBox(
                                            height: 24,
                                            child: new Text(data: "加载更多...",
                                                style: new TextStyle(fontSize: 14, color: CColor.a4))
                                        )
                                    )
                                }
                            )
                        ),
                        new AudioFloatBtn()
                    }
                );
            }
        }

        
        /// <summary>
        /// Chooses what fills the list slot: an error text when album is null, a loading text while
        /// no song has arrived, otherwise an Expanded ListView over datas. A failed or empty first
        /// page leaves datas empty, so the loading text stays on screen.
        /// </summary>
        private Widget getListWidget(){
            if (album == null)
            {
                return new Container(
                    color: Color.white,
                    child:new Center(
                        child: new Text(data: "出错啦！！! 请重试", style :
                        new TextStyle(fontSize: 14, color: CColor.a4) )
                    )
                );
                
            }

            // datas stays empty until a page returns at least one song.
            if (datas.Count == 0)
            {
                return new Container(
                    color: Color.white,
                    child:new Center(
                        child: new Text(data: "加载中...", style : new TextStyle(fontSize: 14, color: CColor.a4))
                    )
                );
            }
            else
            {
                // Expanded lets the list take the height left in the column, and the shared scroll
                // controller ties its scrolling to the paging listener set up in initState.
                return new Expanded(child: ListView.builder(itemCount:datas.Count,
                                   scrollDirection : Axis.vertical,
                                   shrinkWrap : true,//数据是正好填充充满要给布局还是有剩余空白
                                   controller : _scrollController,
                                   itemBuilder: (context1, index) =>
                {
                    // The row number is index + 1, so with 12 songs per page the first song of the
                    // second page (index 12) shows 13; the title is drawn in the highlight colour
                    // when its id equals playingItem's id.
                    var song = datas[index];
                    return new GestureDetector(child: new Container(
                        height: 42,
                        child: new Row(
                            mainAxisSize: MainAxisSize.max,
                            mainAxisAlignment: MainAxisAlignment.spaceBetween,
                            crossAxisAlignment: CrossAxisAlignment.center,
                            children: new List<Widget> {
                                new Row(
                                    children: new List<Widget> {
                                        new Container(
                                            padding: EdgeInsets.only(left : 48, right : 24),
                                            child:new Text(
                                                data: (index + 1).ToString(),
                                                style : 
                                                    new TextStyle(
                                                        fontSize: 12, 
                                                        color :CColor.a3
                                                    )
                                            )
                                        )
                                        ,
                                        new Container(
                                            constraints: new BoxConstraints(minWidth : 0, maxWidth : 300, minHeight : 0, maxHeight : float.PositiveInfinity),
                                            child:new Text(
                                                data: song.title,
                                                maxLines : 1, 
                                                softWrap: false,
                                                overflow : TextOverflow.ellipsis,
                                                style : 
                                                    new TextStyle(
                                                        fontSize: 15, 
                                                        color :playingItem != null && playingItem.id.Equals(song.id) ? CColor.a2 : CColor.a3
                                                    )
                                            )
                                        )
                                    }
                                ),
                                new Row(
                                    children: new List<Widget> {
                                        new Row(
                                            children: new List<Widget> {
                                                _getMenu(index, song),
                                                _getTryListen()
                                            }
                                        ),
                                        new GestureDetector(child: 
                                            new Container(
                                                width:48,
                                                height:20,
                                                padding: EdgeInsets.only(right : 24 ,left : 8),
                                                child:
                                                Image.asset("ic_more_menu")
                                            )
                                            ,onTap : delegate
                                            {
                                                // Tapping the more icon of the open row closes its
                                                // menu; tapping it on another row opens that row
                                                // instead.
                                                if (expandItemIndex == index){
                                                    setState(delegate
                                                        {
                                                            expandItemIndex = -1;
                                                        }
                                                    );
                                                }else{
                                                    // Before opening, the shared _Downloaded and
                                                    // _hearted flags are reloaded from the local
                                                    // database for this song, so the menu icons match
                                                    // the row being opened.
                                                    setState(delegate
                                                            {
                                                                _Downloaded = isDownloaded(song);
                                                                _hearted = SqliteHelper.GetInstance().CheckAudioCollectState(song.id);
                                                                expandItemIndex = index;
                                                            }
                                                    );
                                                }
                                            }
                                        )
                                    }
                                ),


                            }
                        )

                    ), onTap: delegate
                    {
                        // Row tap: gated by payment, then the loaded list is played starting at
                        // this row's index.
                        if (_needPay)
                        {
                            _showPay();
                            return;
                        }
                        // The playlist is set before the index so the index is applied to this
                        // list.
                        AudioPlayer.getInstance().setPlayList(datas);
                        AudioPlayer.getInstance().setPlayerIndex(index);
                        Navigator.of(context).push(new MaterialPageRoute((BuildContext context) =>
                            new AudioPlayerContent())  
                        );
                    }
                    );
                }));
            }
        }

        /// <summary>
        /// Small trial tag drawn beside every row, hidden by Offstage unless _showTry is true.
        /// </summary>
        private Widget _getTryListen()
        {
            return new Offstage(
                offstage: !_showTry,
                child:
                new Container(
                    width: 26,
                    height: 16,
                    alignment : Alignment.center,
                    decoration: new BoxDecoration(color: CColor.a2,  borderRadius: BorderRadius.all(3)),
                    child:
                    new Text(
                    data: "试听",
                    textAlign: TextAlign.center,
                    style: new TextStyle(
                        fontSize: 10,
                        color: Color.white
                    )
                   )
                )
            );
        }


        /// <summary>
        /// Pill menu with collect and download actions; it is built for every row but hidden unless
        /// the row index equals expandItemIndex, and it reads the shared _hearted and _Downloaded
        /// flags.
        /// </summary>
        private Widget _getMenu(int index, Song song)
        {
            return new Offstage(
                offstage: index != expandItemIndex,
                child:
                new Container(
                    height: 30,
                    padding: EdgeInsets.only(left: 12,right: 12),
                    margin: EdgeInsets.only(right: 10),
                    decoration: new BoxDecoration(color: CColor.a8,  borderRadius: BorderRadius.all(15)),
                    child:new Row(
                        mainAxisAlignment: MainAxisAlignment.spaceAround,
                        children: new List<Widget> {
                            new GestureDetector(
                                child:new Row(children: new List<Widget> {
                                    _getHeartState(),
                                    new Container(
                                        padding: EdgeInsets.only(left : 4, right : 16),
                                        child:new Text(
                                            data: "收藏",
                                            style : 
                                                new TextStyle(
                                                    fontSize: 12, 
                                                    color :CColor.a7
                                                )
                                        )
                                    )
                                })
                                ,
                                onTap : delegate
                                {
                                    // Collect tap: gated by payment, then toggles the song in the
                                    // local collection.
                                    if (_needPay)
                                    {
                                        _showPay();
                                        return;
                                    }
                                    // The database write and the flag change go together, so the
                                    // heart icon matches the stored state after the tap.
                                    if (!_hearted)
                                    {
                                        SqliteHelper.GetInstance().InsertAudioItem(song);
                                        setState(delegate { _hearted = true; });
                                    }
                                    else
                                    {
                                        SqliteHelper.GetInstance().DelAudioItem(song.id);
                                        setState(delegate { _hearted = false; });
                                    }
                                }
                            ),
                            new GestureDetector(
                                child:new Row(children: new List<Widget> {
                                    _getDlState(),
                                    new Container(
                                        padding: EdgeInsets.only(left : 4, right : 16),
                                        child:new Text(
                                            data: "下载",
                                            style : 
                                                new TextStyle(
                                                    fontSize: 12, 
                                                    color :CColor.a7
                                                )
                                        )
                                    )
                                }),
                                onTap: delegate
                                {
                                    // Download tap: gated by payment; when _Downloaded is already
                                    // true the tap does nothing.
                                    if (_needPay)
                                    {
                                        _showPay();
                                        return;
                                    }
                                    if (!_Downloaded)
                                    {
                                        // The network type from Utils decides the path: 0 shows
                                        // NetErrorTip, 1 with the only-wifi setting on shows a
                                        // confirmation dialog, anything else downloads at once.
                                        int type = Utils._getNetWorkType();
                                        // Type 0 shows NetErrorTip and stops without storing or
                                        // queuing the song.
                                        if (type == 0)
                                        {
                                            //ErrorTips
                                            DialogUtils.showDialog(this.context,
                                                true,
                                                (BuildContext context) =>
                                                    new NetErrorTip()
                                                    
                                            );
                                            return;
                                        }
                                        else if (PlayerPrefs.GetInt(Constants.KEY_ONLY_WIFI_DL, 0) == 1 && type == 1)
                                        {
                                            //showTip
                                            DialogUtils.showDialog(this.context,
                                               true,
                                               (BuildContext context) => new AudioDlTip(() =>
                                               {
                                                   // The confirmed download is marked as waiting,
                                                   // stored and queued, and the menu icon switches to
                                                   // downloaded.
                                                   song.dlStatus = Status.STATUS_WAITING;
                                                   SqliteHelper.GetInstance().InsertDLAudioItem(song);
                                                   LoopDLUtil.GetInstance()._AddTask(song);
                                                   setState(delegate { _Downloaded = true; });
                                               })
                                            );
                                            // With the only-wifi setting on and type 1, the
                                            // download runs only inside the dialog's confirm
                                            // callback, so the tap itself stops here.
                                            return;
                                        }
                                        // Direct path, taken for other network types or when the
                                        // only-wifi setting is off (its default is 0): the song is
                                        // marked waiting, written to the download table, then
                                        // queued with LoopDLUtil.
                                        song.dlStatus = Status.STATUS_WAITING;
                                        SqliteHelper.GetInstance().InsertDLAudioItem(song);
                                        LoopDLUtil.GetInstance()._AddTask(song);
                                        // _Downloaded is false on this path, so negating it sets
                                        // it true and the menu shows the downloaded icon.
                                        setState(delegate { _Downloaded = !_Downloaded; });
                                    } 
                                }
                            ),
                        }
                    )
                )
            );
        }

        /// <summary>
        /// Stacks both download icons and hides one with Offstage, so only the icon for the current
        /// _Downloaded value is visible.
        /// </summary>
        private Widget _getDlState()
        {
            return new Stack(alignment: null, fit: StackFit.loose, overflow: Overflow.clip, children: new List<Widget> {
                new Offstage(
                    offstage: _Downloaded,
                    child : Image.asset("ic_download", width :24, height : 24)
                ),
                new Offstage(
                    offstage: !_Downloaded,
                    child : Image.asset("ic_downloaded", width :24, height : 24)
                )
            });
        }

        /// <summary>
        /// Same pairing for the heart: the active icon shows when _hearted is true, the inactive
        /// one otherwise.
        /// </summary>
        private Widget _getHeartState()
        {
            return new Stack(alignment: null, fit: StackFit.loose, overflow: Overflow.clip, children: new List<Widget> {
                new Offstage(
                    offstage: !_hearted,
                    child : Image.asset("ic_heart_active", width :24, height : 24)
                ),
                new Offstage(
                    offstage: _hearted,
                    child : Image.asset("ic_heart_unactive", width :24, height : 24)
                )
            });
        }

        

        /// <summary>
        /// Requests one page for the album by appending album.id, the current page number and a
        /// page size of 12 to the SHEET_DATA address; the result is handled in the request's
        /// completion callback.
        /// </summary>
        private void getSongs()
        {
            UnityWebRequest request =  
            UnityWebRequest.Get(Common.BaseIP.SHEET_DATA+album.id+"&page="+this.page+"&pageSize=12");
            request.SendWebRequest().completed += (AsyncOperation operation) =>
            {
                // The page may be gone when the response arrives; returning here avoids setState
                // and context on an unmounted state, and leaves isLoadingMore as it was.
                if (!mounted) return;
                // Only a 200 response is read; any other code falls through to clearing
                // isLoadingMore with datas and page unchanged.
                if (request.responseCode == 200)
                {
                    // The body bytes are read as UTF-8 and passed through Utils._decrypt before
                    // Newtonsoft.Json turns the result into SongData.
                    String text = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);
                    text= Utils._decrypt(text);
                    SongData songData = Newtonsoft.Json.JsonConvert.DeserializeObject<SongData>(
                        text);
                    // A null result, a null list or an empty page adds nothing and keeps page as
                    // it was, so later end-of-list scrolls request the same page again.
                    if (songData != null && songData.data != null && songData.data.Count > 0)
                    {
                        // The completion callback runs outside the widget tree's own calls, so
                        // setState is made inside the window scope.
                        using (WindowProvider.of(context).getScope())
                        {
                            setState(delegate
                            {
                                // Appending and advancing page in one setState keeps them in step,
                                // so the next request asks for the page after the one just added.
                                this.datas.AddRange(songData.data);
                                this.page++;
                            });
                        }
                    }
                }

                // Runs after every completed response, successful or not, releasing the scroll
                // guard and hiding the loading-more row.
                using (WindowProvider.of(context).getScope())
                {
                    setState(delegate { isLoadingMore = false; });
                }
            };
        }
        
        
        /// <summary>
        /// True when the local download table already holds this song's id; called when a row's
        /// menu opens, to set _Downloaded.
        /// </summary>
        private bool isDownloaded(Song song)
        {
            return SqliteHelper.GetInstance().CheckDLAudioItem(song.id);
        }


    }
}
