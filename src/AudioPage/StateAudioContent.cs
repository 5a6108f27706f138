/*
 * Shows one album's track list: a header with cover, name, description and a paid-album tag, a row
 * with play-all and collect, then a paged song list that loads twelve songs per request as the
 * list is scrolled to its end. initState takes the album from the widget, starts the first fetch,
 * reads the album's collect state from SqliteHelper, hooks the scroll listener, subscribes to the
 * shared AudioPlayer's playing-item event and then sets the pay flags. Each completed fetch
 * appends to datas and advances page, and build reads datas, playingItem, expandItemIndex and the
 * pay flags. Tapping play-all or a row hands datas to AudioPlayer and opens AudioPlayerContent,
 * unless _needPay sends the tap to the pay dialog instead.
 */
namespace AudioPage {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using AudioManager;
    using Bean;
    using Common;
    using Data;
    using DL;
    using Newtonsoft.Json;
    using Pay;
    using Unity.UIWidgets.foundation;
    using Unity.UIWidgets.material;
    using Unity.UIWidgets.painting;
    using Unity.UIWidgets.rendering;
    using Unity.UIWidgets.ui;
    using Unity.UIWidgets.widgets;
    using UnityEngine;
    using UnityEngine.Networking;
    using Color = Unity.UIWidgets.ui.Color;
    using Image = Unity.UIWidgets.widgets.Image;
    using TextStyle = Unity.UIWidgets.painting.TextStyle;

    /// <summary>
    /// State for the AudioContent widget; every field it keeps is per screen, set up in initState
    /// and reset in dispose.
    /// </summary>
    internal class StateAudioContent : State<AudioContent> {
        /// <summary>
        /// Unsubscribes from the AudioPlayer singleton before anything else, so the playing-item
        /// event stops reaching this state; then releases the scroll controller and clears the
        /// loaded data.
        /// </summary>
        public override void dispose() {
            AudioManager.AudioPlayer.getInstance().OnPlayingItemChanged -= _OnPlayingItem;
            base.dispose();
            this._scrollController.dispose();
            // Paging, row expansion, the loaded list and the album go back to their starting
            // values: page 1, no expanded row (-1), an empty list and no album.
            this.page = 1;
            this.expandItemIndex = -1;
            this.datas.Clear();
            this.album = null;
        }

        public override void initState() {
            base.initState();
            // album is copied from the widget once; getSongs, checkCollectState and _TipPay all
            // read album.id or album.price, so this assignment must come before those calls.
            this.album = this.widget.album;
            this.getSongs();
            this.checkCollectState();
            // Load-more trigger: it fires only when the scroll offset equals maxScrollExtent
            // exactly, and isLoadingMore makes any further trigger return until the current
            // request's completion handler clears the flag.
            this._scrollController.addListener(() => {
                if (this._scrollController.position.pixels == this._scrollController.position.maxScrollExtent) {
                    if (this.isLoadingMore) {
                        return;
                    }

                    // Setting the flag inside setState also rebuilds the page so the '加载更多...' row
                    // under the list becomes visible while the request is in flight.
                    this.setState(() => { this.isLoadingMore = true; });
                    this.getSongs();
                }
            });
            // Subscribes _OnPlayingItem to the player's playing-item event; dispose removes the
            // same handler, and each event repaints the list so the new current song's title takes
            // the highlight colour.
            AudioManager.AudioPlayer.getInstance().OnPlayingItemChanged += _OnPlayingItem;
            
            // Runs last because it needs album to be set; it only decides the pay flags and shows
            // nothing by itself.
            _TipPay();
        }

        /// <summary>
        /// Sets the pay flags from album.price. A price that converts to a value above zero sets
        /// _needPay unless PayTool reports either a purchase for album.id or an active
        /// subscription. For example, a price of 12 with no purchase and no subscription gives
        /// _needPay = true, while the same price with a subscription gives false. A price of 0
        /// skips both branches, so both flags keep their field defaults of false, and _showTry ends
        /// up false on every path.
        /// </summary>
        private void _TipPay() {
            var price = Convert.ToDouble(album.price);
            if (price>0) {
                var bInDB = PayTool.GetInstance()._isHavePayed(album.id);
                var bInSubTime =PayTool.GetInstance()._isSubscribedState();
                if (bInDB || bInSubTime) {
                    _showTry = false;
                    _needPay = false;
                } else {
                    _showTry = false;
                    _needPay = true;
                }
            }

          
        }
        
        /// <summary>
        /// Opens PayTipDialog with the album's name, price and id. Play-all, row taps and the row
        /// menu's collect and download buttons all call this and return at once when _needPay is
        /// set.
        /// </summary>
        private void _showPay() {
            DialogUtils.showDialog(context, false, (context) => new PayTipDialog(album.name,album.price,album.id));
        }

        /// <summary>
        /// Handler for the player's playing-item event. It stores the reported song so the list
        /// rebuilds, and a row whose song id equals it gets the CColor.a2 title colour.
        /// </summary>
        private void _OnPlayingItem(Song song) {
            // setState runs inside the widget window's scope, the same wrapping the fetch
            // completion callback uses.
            using(WindowProvider.of(this.context).getScope()) {
                // _Deactivate is flipped by deactivate; while it is true the event is dropped and
                // no setState is made.
                if (this._Deactivate) {
                    return;
                }
                this.setState(() => {
                    this.playingItem = song;
                });
            }
        }

        /// <summary>
        /// Reads the player's current item here so the right row is highlighted on the first build,
        /// before any playing-item event arrives.
        /// </summary>
        public override void didChangeDependencies() {
            base.didChangeDependencies();
            playingItem = AudioManager.AudioPlayer.getInstance().getPlayingItem();
        }

        bool _Deactivate = false;
        public override void deactivate() {
            base.deactivate();
            _Deactivate =!_Deactivate;
        }
        
        /// <summary>
        /// Reads from SqliteHelper whether album.id is stored as collected; the result becomes the
        /// initial state passed to the header's TapBox.
        /// </summary>
        async void checkCollectState() {
            var state = SqliteHelper.GetInstance().CheckAlbumCollectState(album.id);
            this.setState(() => { isAlbumCollected = state; });
        }

        /// <summary>
        /// With no album, a white page with an error message is shown. Otherwise a column stacks
        /// the header, the action row, the song list and the load-more indicator. In both cases
        /// AudioFloatBtn is layered at the bottom right of the Stack.
        /// </summary>
        public override Widget build(BuildContext context) {
            if (this.album == null) {
                return new Stack(alignment: Alignment.bottomRight, children: new List<Widget> {
                    new Container(
                        color: Color.white,
                        child: new Center(
                            child: new Text(
                                "出错啦！！！ 请重试",
                                style: new TextStyle(fontSize: 14, color: Color.black)
                            )
                        )
                    ),
                    new AudioFloatBtn()
                });
            }
            return new Stack(alignment: Alignment.bottomRight, children: new List<Widget> {
                new Container(
                    color: Color.white,
                    child: new Column(children: new List<Widget> {
                        new Container(
                            color: CColor.a16,
                            height: 156,
                            child: new Row(
                                crossAxisAlignment: CrossAxisAlignment.start,
                                children: new List<Widget> {
                                    new Container(
                                        padding: EdgeInsets.only(16, 16, 0, 0),
                                        child: new GestureDetector(
                                            child: Image.asset("ic_arrow_gray", width: 24, height: 24,colorBlendMode:BlendMode.srcIn),
                                            onTap: () => { Navigator.of(context).pop(); }
                                        )
                                    ),
                                    new Container(
                                        width: 124,
                                        height: 124,
                                        padding: EdgeInsets.only(16, 16, 0, 0),
                                        child: new Stack(
                                            alignment: Alignment.topRight,
                                            children: new List<Widget> {
                                                new ClipRRect(
                                                    borderRadius: BorderRadius.all(2 * 4f),
                                                    child: Image.network(album.pic, width: 124, height: 124,fit:BoxFit.cover)
                                                ),
                                                new Offstage(
                                                    offstage: !(Convert.ToDouble(album.price)>0),
                                                    child:Image.asset("ic_vip_tag",width: 30,height:20, colorBlendMode: BlendMode.srcIn)
                                                )
                                            }
                                        )
                                    ),
                                    new Column(
                                        mainAxisAlignment: MainAxisAlignment.spaceEvenly,
                                        crossAxisAlignment: CrossAxisAlignment.start,
                                        children: new List<Widget> {
                                            new Container(
                                                padding: EdgeInsets.only(16, 48, 0, 12),
                                                child: new Text(album.name,
                                                    maxLines: 1,
                                                    overflow: TextOverflow.ellipsis,
                                                    softWrap: false,
                                                    textAlign: TextAlign.left,
                                                    style: new TextStyle(fontSize: 14, color: Common.CColor.a3)
                                                )
                                            ),
                                            new Container(
                                                child: new Text(album.desc,
                                                    maxLines: 2,
                                                    overflow: TextOverflow.ellipsis,
                                                    softWrap: true,
                                                    style: new TextStyle(fontSize: 12, color: Common.CColor.a4)
                                                ), padding: EdgeInsets.only(16, 0, 24, 24)
                                            )
                                        }
                                    )
                                }
                            )
                        ),
                        new Container(
                            height: 8,
                            child: null
                        ),
                        new Row(
                            mainAxisAlignment: MainAxisAlignment.spaceBetween,
                            children: new List<Widget> {
                                new Container(
                                    padding: EdgeInsets.only(48, 0, 0, 0),
                                    child: new GestureDetector(
                                        child: new Row(
                                            children: new List<Widget> {
                                                Image.asset("ic_play_all", width: 24,colorBlendMode:BlendMode.srcIn),
                                                new Container(
                                                    padding: EdgeInsets.only(4,0, 4, 0),
                                                    child: new Text("播放全部",
                                                        style: new TextStyle(fontSize: 14, color: Common.CColor.a3)
                                                    )
                                                ),
                                                new Container(
                                                    child: new Text("(" + datas.Count + ")",
                                                        style: new TextStyle(fontSize: 12, color: Common.CColor.a6)
                                                    )
                                                )
                                            }
                                        ),
                                        onTap: () => {
                                            // For an unpaid album, play-all only opens the pay
                                            // dialog; nothing is queued and no page is pushed.
                                            if (this._needPay) {
                                                this._showPay();
                                                return;
                                            }
                                            // The player receives the whole datas list, so only
                                            // the pages loaded so far are queued; index 0 starts
                                            // playback at the first song.
                                            AudioManager.AudioPlayer.getInstance().setPlayList(this.datas);
                                            AudioManager.AudioPlayer.getInstance().setPlayerIndex(0);
                                            Navigator.of(context).push(new MaterialPageRoute(context1 => new AudioPlayerContent()));
                                        }
                                    )
                                ),
                                new Row(
                                    children: new List<Widget> {
                                        new SizedBox(
                                            width: 24,
                                            height: 24,
                                            child: new TapBox(
                                                isAlbumCollected,
                                                "ic_heart_active",
                                                "ic_heart_unactive",
                                                (isActive) => {
                                                    // TapBox reports the new state: true stores the
                                                    // album as collected and false deletes it by
                                                    // album.id.
                                                    if (isActive) {
                                                        SqliteHelper.GetInstance().InsertAlbumItem(album);
                                                    }
                                                    else {
                                                        SqliteHelper.GetInstance().DelAlbumItem(album.id);
                                                    }
                                                })
                                        ),
                                        new Container(
                                            padding: EdgeInsets.only(4,0, 36, 0),
                                            child: new Text("收藏",
                                                style: new TextStyle(fontSize: 12, color: Common.CColor.a7)
                                            )
                                        )
                                    }
                                )
                            }
                        ),
                        this.getListWidget(),
                        new Offstage(
                            offstage: !this.isLoadingMore,
                            child: new SizedBox(
                                height: 24,
                                child: new Text("加载更多...",
                                    style: new TextStyle(fontSize: 14, color: Common.CColor.a4)
                                )
                            )
                        )
                    })
                ),
                new AudioFloatBtn()
            });
        }

        /// <summary>
        /// Builds the middle section: an error text when album is null, '加载中...' while datas is
        /// empty, and otherwise an Expanded ListView. datas is filled only by a non-empty page, so
        /// an album whose first fetch returns no songs stays on the loading text.
        /// </summary>
        private Widget getListWidget() {
            if (this.album == null) {
                return new Container(
                    color: Color.white,
                    child: new Center(
                        child: new Text("出错啦！！! 请重试",
                            style: new TextStyle(fontSize: 14, color: Common.CColor.a4)
                        )
                    )
                );
            }

            if (this.datas.Count == 0) {
                return new Container(
                    color: Color.white,
                    child: new Center(
                        child: new Text("加载中...",
                            style: new TextStyle(fontSize: 14, color: Common.CColor.a4)
                        )
                    )
                );
            }

            // Expanded gives the list the column's remaining height; the controller attached here
            // is the same one whose listener in initState triggers paging.
            return new Expanded(
                flex: 1,
                child: ListView.builder(
                    addAutomaticKeepAlives: true,
                    scrollDirection: Axis.vertical,
                    reverse: false,
                    controller: this._scrollController,
                    primary: null,
                    physics: null,
                    shrinkWrap: true,
                    padding: null,
                    itemExtent: null,
                    itemBuilder: (context1, index) => {
                        // index runs from 0 to datas.Count - 1 because itemCount is datas.Count.
                        var song = this.datas[index];
                        // The number shown is index + 1, so the first row reads 1. The title is
                        // CColor.a2 when playingItem's id equals this song's id, and CColor.a3
                        // otherwise.
                        return new GestureDetector(
                            child: new Container(
                                height: 42,
                                child: new Row(
                                    children: new List<Widget> {
                                        new Row(
                                            children: new List<Widget> {
                                                new Container(
                                                    padding: EdgeInsets.only(48, 0, 24, 0),
                                                    child: new Text((index + 1).ToString(),
                                                        style: new TextStyle(fontSize: 12,
                                                            color: Common.CColor.a3)
                                                    )
                                                ),
                                                new Container(
                                                    constraints: new BoxConstraints(maxWidth: 300),
                                                    child: new Text(song.title,
                                                        overflow: TextOverflow.ellipsis,
                                                        softWrap: false,
                                                        maxLines: 1,
                                                        style: new TextStyle(fontSize: 15,
                                                            color: (playingItem != null &&
                                                                    playingItem.id.Equals(song.id))
                                                                ? CColor.a2
                                                                : Common.CColor.a3)
                                                    )
                                                )
                                            },
                                            mainAxisAlignment: MainAxisAlignment.start,
                                            mainAxisSize: MainAxisSize.max,
                                            crossAxisAlignment: CrossAxisAlignment.center,
                                            verticalDirection: VerticalDirection.down,
                                            textBaseline: null,
                                            textDirection: null
                                        ),
                                        new Row(
                                            children: new List<Widget> {
                                                new Row(
                                                    children: new List<Widget> {
                                                        this._getMenu(index, song),
                                                        this._getTryListen()
                                                    },
                                                    mainAxisAlignment: MainAxisAlignment.start,
                                                    mainAxisSize: MainAxisSize.max,
                                                    crossAxisAlignment: CrossAxisAlignment.center,
                                                    verticalDirection: VerticalDirection.down,
                                                    textBaseline: null,
                                                    textDirection: null
                                                ),
                                                new GestureDetector(
                                                    child: new Container(
                                                        width: 48,
                                                        height: 20,
                                                        padding: EdgeInsets.only(8, 0, 24, 0),
                                                        child: Image.asset("ic_more_menu",
                                                            width: null,
                                                            height: null)
                                                    ),
                                                    onTap: () => {
                                                        // Only one row's menu is open at a time: tapping the
                                                        // button on the open row closes it by resetting to
                                                        // -1, and tapping it on any other row moves the menu
                                                        // there.
                                                        if (expandItemIndex == index) {
                                                            this.setState(() => { expandItemIndex = -1; });
                                                        }
                                                        else {
                                                            this.setState(() => {
                                                                // _Downloaded and _hearted are shared by whichever
                                                                // row is expanded, so both are reloaded from
                                                                // SqliteHelper for this song in the same setState
                                                                // that makes it the expanded row.
                                                                _Downloaded = isDownloaded(song);
                                                                _hearted = SqliteHelper
                                                                    .GetInstance()
                                                                    .CheckAudioCollectState(song.id);
                                                                expandItemIndex = index;
                                                            });
                                                        }
                                                    }
                                                )
                                            },
                                            mainAxisAlignment: MainAxisAlignment.start,
                                            mainAxisSize: MainAxisSize.max,
                                            crossAxisAlignment: CrossAxisAlignment.center,
                                            verticalDirection: VerticalDirection.down,
                                            textBaseline: null,
                                            textDirection: null
                                        )
                                    },
                                    mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                    mainAxisSize: MainAxisSize.max,
                                    crossAxisAlignment: CrossAxisAlignment.center,
                                    verticalDirection: VerticalDirection.down,
                                    textBaseline: null,
                                    textDirection: null
                                )
                            ),
                            onTap: () => {
                                // Same pay check as play-all. After it, the full list is queued
                                // and playback starts at this row; tapping the third row, for
                                // example, calls setPlayerIndex(2).
                                if (this._needPay) {
                                    this._showPay();
                                    return;
                                    
                                }
                                AudioManager.AudioPlayer.getInstance().setPlayList(this.datas);
                                AudioManager.AudioPlayer.getInstance().setPlayerIndex(index);
                                Navigator.of(context).push(new MaterialPageRoute(context => new AudioPlayerContent()));
                            }
                        );
                    },
                    itemCount: this.datas.Count
                )
            );
        }

        /// <summary>
        /// Builds the small try-listen badge placed beside each row's menu. It is hidden whenever
        /// _showTry is false.
        /// </summary>
        private Widget _getTryListen() {
            return new Offstage(offstage: !this._showTry,
                child: new Container(
                    child: new Text("试听",
                        textAlign: TextAlign.center,
                        maxLines: null,
                        style: new TextStyle(fontSize: 10, color: Colors.white)
                    ),
                    alignment: Alignment.center,
                    width: 26,
                    height: 16,
                    decoration: new BoxDecoration(color: CColor.a2, borderRadius: BorderRadius.all(3))
                )
            );
        }

        /// <summary>
        /// Builds the menu for one row. It is visible only when index equals expandItemIndex, and
        /// its collect and download buttons act on this row's song through the shared _hearted and
        /// _Downloaded flags.
        /// </summary>
        private Widget _getMenu(int index, Song song) {
            return new Offstage(offstage: index != this.expandItemIndex,
                child: new Container(
                    height: 30,
                    padding: EdgeInsets.only(12, 0, 12, 0),
                    margin: EdgeInsets.only(0, 0, 10, 0),
                    decoration: new BoxDecoration(Common.CColor.a8, borderRadius: BorderRadius.all(15)),
                    child: new Row(
                        children: new List<Widget> {
                            new GestureDetector(
                                child: new Row(
                                    children: new List<Widget> {
                                        this._getHeartState(),
                                        new Container(
                                            padding: EdgeInsets.only(4, 0, 16, 0),
                                            child: new Text("收藏",
                                                style: new TextStyle(fontSize: 12, color: Common.CColor.a7)
                                            )
                                        )
                                    }
                                ),
                                onTap: () => {
                                    if (_needPay) {
                                        this._showPay();
                                        return;
                                    }
                                    // Toggles collect for this song: insert it when not yet
                                    // collected, delete it by id when collected, then flip
                                    // _hearted to match so the heart icon swaps.
                                    if (!_hearted) {
                                        SqliteHelper.GetInstance().InsertAudioItem(song);
                                        this.setState(() => { this._hearted = true; });
                                    }
                                    else {
                                        SqliteHelper.GetInstance().DelAudioItem(song.id);
                                        this.setState(() => { this._hearted = false; });
                                    }
                                }
                            ),
                            new GestureDetector(
                                child: new Row(
                                    children: new List<Widget> {
                                        this._getDlState(),
                                        new Container(
                                            padding: EdgeInsets.only(4, 0, 16, 0),
                                            child: new Text("下载",
                                                style: new TextStyle(fontSize: 12, color: Common.CColor.a7)
                                            )
                                        )
                                    }
                                ),
                                onTap: () => {
                                    if (_needPay) {
                                        this._showPay();
                                        return;
                                    }
                                    // Download acts only when the song is not yet marked
                                    // downloaded; for a downloaded song this tap does nothing
                                    // after the pay check.
                                    if (!_Downloaded) {
                                        // By the inline comments, network type 0 is no network and
                                        // 1 is mobile data; any other value falls through to the
                                        // direct download branch.
                                        var netWork = Utils._getNetWorkType();
                                        if (netWork == 0) { //当前无网络
                                            // With no network, only NetErrorTip is shown and
                                            // nothing is queued.
                                            DialogUtils.showDialog(context,true, context => new NetErrorTip());
                                        }
                                        else if (PlayerPrefs.GetInt(Constants.KEY_ONLY_WIFI_DL) == 1 &&netWork==1) {  //当前为流量 + 只允许WIFI下载
                                            // On mobile data with the only-wifi preference set to
                                            // 1, the download is queued only from the callback
                                            // passed to AudioDlTip.
                                            DialogUtils.showDialog(context,true, context => new AudioDlTip(() => {
                                                // The song is marked waiting and written to the
                                                // download table before LoopDLUtil gets the task,
                                                // then the row's icon switches to downloaded.
                                                song.dlStatus = Status.STATUS_WAITING;
                                                SqliteHelper.GetInstance().InsertDLAudioItem(song);
                                                LoopDLUtil.GetInstance()._AddTask(song);
                                                this.setState(() => { this._Downloaded = true; });
                                            }));
                                        }
                                        else {
                                            // Same queuing steps as the confirmed path.
                                            // _Downloaded was false to reach this branch, so the
                                            // toggle sets it to true.
                                            song.dlStatus = Status.STATUS_WAITING;
                                            SqliteHelper.GetInstance().InsertDLAudioItem(song);
                                            LoopDLUtil.GetInstance()._AddTask(song);
                                            this.setState(() => { this._Downloaded = !this._Downloaded; });
                                        }

                                    }
                                }
                            )
                        },
                        mainAxisAlignment: MainAxisAlignment.spaceBetween,
                        mainAxisSize: MainAxisSize.max,
                        crossAxisAlignment: CrossAxisAlignment.center,
                        verticalDirection: VerticalDirection.down,
                        textBaseline: null,
                        textDirection: null
                    )
                )
            );
        }

        /// <summary>
        /// Stacks the download and downloaded icons; _Downloaded decides which one of the two is
        /// visible.
        /// </summary>
        private Widget _getDlState() {
            return new Stack(
                children: new List<Widget> {
                    new Offstage(offstage: _Downloaded,
                        child: Image.asset("ic_download", width: 24, height: 24)),
                    new Offstage(offstage: !_Downloaded,
                        child: Image.asset("ic_downloaded", width: 24, height: 24))
                },
                alignment: null
            );
        }

        /// <summary>
        /// Stacks the active and inactive heart icons; _hearted decides which one of the two is
        /// visible.
        /// </summary>
        private Widget _getHeartState() {
            return new Stack(
                children: new List<Widget> {
                    new Offstage(offstage: !this._hearted,
                        child: Image.asset("ic_heart_active", width: 24, height: 24)),
                    new Offstage(offstage: this._hearted,
                        child: Image.asset("ic_heart_unactive", width: 24, height: 24))
                },
                alignment: null
            );
        }

        /// <summary>
        /// Requests one page: SHEET_DATA plus the album id, the current page and a fixed pageSize
        /// of 12. page starts at 1 and advances only after a non-empty page arrives, so an empty or
        /// failed response leaves page as it was and the next scroll-end asks for the same page
        /// again.
        /// </summary>
        void getSongs() {
            var request = UnityWebRequest.Get(BaseIP.SHEET_DATA + this.album.id + "&page=" + page + "&pageSize=12");
            // This callback runs when the request completes, which can be after the screen is
            // gone; a screen that is gone takes nothing from it.
            request.SendWebRequest().completed += (AsyncOperation operation) => {
                if (!mounted) return;
                // Only HTTP 200 is parsed. The body bytes are read as UTF-8, passed through
                // Utils._decrypt, then deserialized into SongData.
                if (request.responseCode == 200) {
                    string data = Encoding.UTF8.GetString(request.downloadHandler.data);
                    data =Utils._decrypt(data);
                    SongData songData = JsonConvert.DeserializeObject<SongData>(data);
                    // A null result, a missing data list or an empty one leaves both datas and
                    // page unchanged.
                    if (songData != null && songData.data != null && songData.data.Count > 0) {
                        using(WindowProvider.of(this.context).getScope()) {
                            this.setState(() => {
                                this.datas.AddRange(songData.data);
                                // page advances in the same setState as the append, so the next
                                // request asks for the following page. For example, after page 1
                                // adds 12 songs, page becomes 2.
                                this.page++;
                            });
                        }
                    }
                }

                // Runs on every completion while the screen is mounted, success or not, so the
                // load-more row is hidden and the scroll listener can start another request.
                using(WindowProvider.of(this.context).getScope()) {
                    this.setState(() => { this.isLoadingMore = false; });
                }
            };
        }

        /// <summary>
        /// Asks SqliteHelper whether the song id has a download record; called only when a row's
        /// menu is opened.
        /// </summary>
        private bool isDownloaded(Song song) {
            return SqliteHelper.GetInstance().CheckDLAudioItem(song.id);
        }

        /// <summary>
        /// Next page to request, starting at 1.
        /// </summary>
        private int page = 1;
        /// <summary>
        /// Songs loaded so far, in the order the pages arrived; the list rows, the count label and
        /// the play queue all read this list.
        /// </summary>
        private List<Song> datas = new List<Song>();
        /// <summary>
        /// Index into datas of the row whose menu is open, or -1 when none is open.
        /// </summary>
        private int expandItemIndex = -1;
        private Album album;
        private ScrollController _scrollController = new ScrollController();
        /// <summary>
        /// True from the scroll-end trigger until the fetch completes; it blocks a second request
        /// and shows the load-more row.
        /// </summary>
        private bool isLoadingMore = false;
        /// <summary>
        /// Song the player reports as current; compared by id to pick the highlighted row.
        /// </summary>
        private Song playingItem = null;
        /// <summary>
        /// Initial collect state of the album, passed to the header TapBox on each build.
        /// </summary>
        private bool isAlbumCollected = false;

        /// <summary>
        /// Download and collect state of the expanded row's song, refreshed from SqliteHelper each
        /// time a menu is opened.
        /// </summary>
        private bool _Downloaded=false;
        private bool _hearted = false;
        /// <summary>
        /// Badge and pay gates set by _TipPay; _needPay turns every per-song action and play-all
        /// into the pay dialog.
        /// </summary>
        private bool _showTry = false;
        private bool _needPay = false;
    }
}
