/*
 * Builds a song search page: a header with a back arrow, a rounded text field and a search icon,
 * above a result area chosen from the state fields. Submitting the field or tapping the icon sets
 * _searching, which shows a progress text. _search then sends a GET request whose completion
 * either stores the decoded song list in datas or clears it through _setError. Each result row
 * highlights the song the shared AudioPlayer reports as playing, kept current by the subscription
 * made in initState and removed in dispose. Tapping a row hands the whole result list to the
 * player and opens the player page. Tapping a row's menu icon expands that row's collect and
 * download actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.service;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Color = Unity.UIWidgets.ui.Color;
using Window = Unity.UIWidgets.ui.Window;
using Object = UnityEngine.Object;
using Transform = UnityEngine.Transform;
using Newtonsoft.Json;
using Common;
using DL;
using Bean;
using AudioManager;
using Data;

namespace Search
{
    /// <summary>
    /// State for SearchPage. The fields below are the only inputs _getResult reads, so every
    /// visible change to the result area goes through setState on them.
    /// </summary>
    class _StateSearchPage : State<SearchPage>
    {
        /// <summary>
        /// True from the moment a search starts until its request completes or the query turns out
        /// empty. While true, the result area shows the progress text whatever datas holds.
        /// </summary>
        private bool _searching;
        /// <summary>
        /// Results of the last successful search. It is null before any search and after a failed
        /// or empty response, and both cases show the empty image.
        /// </summary>
        private List<Song> datas;

        /// <summary>
        /// Holds the search field's text. It is created in initState, disposed in dispose, and read
        /// directly by the search icon's tap handler.
        /// </summary>
        private TextEditingController _controller;
        /// <summary>
        /// One flag for the whole list, not one per row. It is reloaded from the database for the
        /// row whose menu was opened last, so the download icon matches only that expanded row.
        /// </summary>
        private bool _Downloaded;
        /// <summary>
        /// Song the player reports as playing. Rows whose id equals its id draw their title in
        /// CColor.a2; all other rows use CColor.a3.
        /// </summary>
        private Song playingItem;

        public override void initState()
        {
            base.initState();
            _controller = new TextEditingController();
            // Pairs with the unsubscribe in dispose. Without that pairing, the player would keep
            // calling _OnPlayingItem on a disposed state.
            AudioPlayer.getInstance().OnPlayingItemChanged += _OnPlayingItem;
        }

        public override void didChangeDependencies()
        {
            base.didChangeDependencies();
            // Seeds playingItem from the player here because the change event only reports later
            // changes. Without this, a song already playing when the page opens would not be
            // highlighted.
            playingItem = AudioPlayer.getInstance().getPlayingItem();
        }

        /// <summary>
        /// Flipped on every deactivate call rather than set. It is therefore true after an odd
        /// number of deactivations and false after an even number, and _OnPlayingItem skips its
        /// update while it is true.
        /// </summary>
        private bool _Deactivate;
        public override void deactivate()
        {
            base.deactivate();
           // Example: one deactivate makes the flag true; a second deactivate makes it false
           // again.
           _Deactivate = !_Deactivate;
        }

        public override void dispose()
        {
            base.dispose();
            _controller.dispose();
            // Removes the same handler that initState added. After this, player changes no longer
            // reach this state.
            AudioPlayer.getInstance().OnPlayingItemChanged -= _OnPlayingItem;
        }
        /// <summary>
        /// Handler for the player's playing-item changes. It is called from the player rather than
        /// from a widget callback, so it enters the window scope before calling setState.
        /// </summary>
        void _OnPlayingItem(Song song)
        {
            using (WindowProvider.of(context).getScope())
            {
                // Returning here still leaves the using block, so the scope is disposed either
                // way.
                if (_Deactivate)
                {
                    return;
                }
                // Storing the song inside setState rebuilds the list, which moves the highlight to
                // the new song's row.
                setState(() =>
                {
                    playingItem = song;
                });
            }
        }


        /// <summary>
        /// Lays out a fixed 32-high header row and, below it, whatever _getResult returns for the
        /// current fields. Nothing in the header depends on the search state.
        /// </summary>
        public override Widget build(BuildContext context)
        {
            return new Container(
                color: Colors.white,
                child: new Column(
                    mainAxisAlignment: MainAxisAlignment.start,
                    crossAxisAlignment: CrossAxisAlignment.center,
                    children: new List<Widget>
                    {
                        new Container(
                            height:32,
                            margin:EdgeInsets.only(left:16,top:16,right:48,bottom:16),
                            child:new Row(mainAxisAlignment:MainAxisAlignment.spaceBetween,crossAxisAlignment:CrossAxisAlignment.center,
                                children: new List<Widget>
                                {
                                    new Row(mainAxisAlignment:MainAxisAlignment.start,crossAxisAlignment:CrossAxisAlignment.center,
                                        children: new List<Widget>
                                        {
                                            new GestureDetector(
                                                child:Image.asset("ic_arrow_gray"),
                                                onTap:()=>{
                                                    // Pops this page's route, returning to the page that
                                                    // pushed it.
                                                    Navigator.of(context).pop();
                                                }
                                                ),
                                            new Text(
                                                "搜索",
                                                style: new TextStyle(
                                                        fontSize:14,
                                                        color:CColor.a3
                                                    )
                                            )
                                        }),
                                    new Container(
                                        width: 410,
                                        height:32,
                                        padding:EdgeInsets.only(left:20.0f,right:20.0f,bottom:0,top:0),
                                        alignment:Alignment.center,
                                        decoration: new BoxDecoration(
                                            color: CColor.a8,
                                            borderRadius: BorderRadius.all(16)
                                        ),
                                        child:new TextField(
                                            controller:_controller,
                                            textAlign: TextAlign.left,      
                                            maxLines:1,
                                            decoration:new InputDecoration(hintText: null, border: InputBorder.none),
                                            style: new TextStyle(
                                                fontSize: 14,
                                                color: CColor.a3
                                            ),
                                            cursorWidth: 2,
                                            cursorColor: CColor.a2,
                                            keyboardType:TextInputType.text,
                                            onSubmitted:(string value)=>{
                                                // Sets _searching before starting the request so the
                                                // progress text appears at once. For an empty value,
                                                // _search turns it off again in a second setState.
                                                setState(()=>{
                                                    _searching = true;
                                                });
                                                // _search runs after setState returns. For a
                                                // non-empty value, the progress text stays until the
                                                // request's completion callback replaces it.
                                                _search(value);
                                            }
                                        )
                                    ),
                                    new GestureDetector(
                                        child:new Container(
                                            width:24,
                                            height:24,
                                            margin:EdgeInsets.only(left:0,top:0,right:48,bottom:0),
                                            child:Image.asset("ic_search_bar")
                                            ),
                                        onTap:()=>{
                                                // Same sequence as submitting the field: show
                                                // progress first, then search.
                                                setState(()=>{
                                                    _searching = true;
                                                });
                                                // Searches with the field's current text from the
                                                // controller, so a tap on the icon acts like
                                                // pressing submit.
                                                _search(_controller.text);
                                            }
                                        ),
                                })
                        ),
                        new Container(
                            color:Colors.white,
                            child:_getResult()
                        )
                    }));
        }

        /// <summary>
        /// Picks the result area in a fixed order: progress text while _searching, the empty image
        /// when datas is null or has no items, otherwise one row per song. A running search
        /// therefore hides earlier results even while datas still holds them.
        /// </summary>
        private Widget _getResult()
        {
            if (_searching)
            {
                return new Container(
                        height:306,
                        alignment:Alignment.center,
                        child:new Text(
                                "正在检索...",
                                style:new TextStyle(
                                        fontSize:14,
                                        color:CColor.a2
                                    )
                            )
                );
            }
            else if(datas==null)
            {
                // The null case covers both a first visit with no search yet and a search that
                // ended in _setError.
                return new Container(
                            height:306,
                            alignment:Alignment.center,
                            child:Image.asset("ic_empty",
                                width: 231,
                                height:86
                            )
                );
            }
            else if (datas.Count == 0)
            {
                // Reached only when datas has zero items, which _search itself never assigns. It
                // shows the same image as the null case.
                return new Container(
                            height:306,
                            alignment:Alignment.center,
                            child:Image.asset("ic_empty",
                                width: 231,
                                height:86
                            )
                );
            }
            else
            {
                // shrinkWrap lets the list size itself to its rows inside the Column, which does
                // not give its children a bounded height.
                return ListView.builder(
                        scrollDirection: Axis.vertical,
                        reverse: false,
                        shrinkWrap:true,
                        itemExtent: null,
                        itemCount: datas.Count,
                        addAutomaticKeepAlives: true,
                        addRepaintBoundaries: true,
                        itemBuilder: (BuildContext context1, int index) =>
                        {
                            // Each row shows a one-based position (index 0 is labelled 1), the
                            // title capped at 300 wide with an ellipsis, the action pill and the
                            // menu icon.
                            Song song = datas[index];
                            // The outer detector's onTap, at the end of this builder, starts
                            // playback of this row; the menu icon has its own detector inside the
                            // row.
                            return new GestureDetector(
                                child:new Container(
                                    height:42,
                                    child:new Row(mainAxisAlignment:MainAxisAlignment.spaceBetween,crossAxisAlignment:CrossAxisAlignment.center,
                                            children: new List<Widget>
                                            {
                                                new Row(mainAxisAlignment:MainAxisAlignment.start,crossAxisAlignment:CrossAxisAlignment.center,
                                                    children: new List<Widget>
                                                    {
                                                        new Container(
                                                            margin:EdgeInsets.only(48,0,24,0),
                                                            child:new Text((index + 1).ToString(),
                                                                style: new TextStyle(
                                                                    fontSize:12,
                                                                    color:CColor.a3)
                                                                )
                                                            ),
                                                        new Container(
                                                            constraints:new BoxConstraints(
                                                                    minWidth: 0,
                                                                    maxWidth: 300,
                                                                    minHeight: 0,
                                                                    maxHeight: float.PositiveInfinity
                                                                ),
                                                            child:new Text(
                                                                song.title,
                                                                softWrap:false,
                                                                maxLines:1,
                                                                overflow: TextOverflow.ellipsis,
                                                                style:new TextStyle(
                                                                        fontSize:15,
                                                                        color: 
                                                                            (playingItem!=null&&playingItem.id.Equals(song.id))?
                                                                            CColor.a2:CColor.a3
                                                                            )
                                                                )
                                                            ),
                                                    }),
                                                new Container(
                                                    height:30,
                                                    margin:EdgeInsets.only(0,0,10,0),
                                                    decoration: new BoxDecoration(
                                                        color: CColor.a8,
                                                        borderRadius: BorderRadius.all(15)
                                                    ),
                                                    child:new Offstage(
                                                        offstage: index != expandItemIndex,
                                                        child:new Row(mainAxisAlignment:MainAxisAlignment.start,crossAxisAlignment:CrossAxisAlignment.center,
                                                            children: new List<Widget>
                                                            {
                                                                new Container(
                                                                        width:24,height:24,
                                                                        margin:EdgeInsets.only(8,0,0,0),
                                                                        child:new TapBox(
                                                                            Data.SqliteHelper.GetInstance().CheckAudioCollectState(song.id),
                                                                            "ic_heart_active",
                                                                            "ic_heart_unactive",
                                                                            (bool isActive)=>{
                                                                                // The TapBox starts from the collect state stored
                                                                                // for this song id and hands back a bool. True
                                                                                // stores the whole song as collected; false deletes
                                                                                // the stored entry by id.
                                                                                if(isActive){
                                                                                    Data.SqliteHelper.GetInstance().InsertAudioItem(song);
                                                                                }else{
                                                                                    Data.SqliteHelper.GetInstance().DelAudioItem(song.id);
                                                                                }
                                                                            }
                                                                        )
                                                                        ),
                                                                new Container(
                                                                    margin:EdgeInsets.only(left:4,right:16),
                                                                    child:new Text(
                                                                        "收藏",
                                                                        style: new TextStyle(fontSize: 12,color: CColor.a7)
                                                                    )
                                                                ),
                                                                new SizedBox(
                                                                        width: 24,height: 24,
                                                                        child: new GestureDetector(
                                                                        child:Image.asset(
                                                                                _Downloaded?
                                                                                "ic_downloaded":
                                                                                "ic_download"
                                                                                ),
                                                                        onTap:()=>{
                                                                            // Acts only while the icon shows not downloaded.
                                                                            // Once _Downloaded is true, taps on the icon do
                                                                            // nothing until a menu reload sets it back.
                                                                            if(!_Downloaded){
                                                                                // With no network, only the error tip is shown and
                                                                                // nothing is queued.
                                                                                if (Application.internetReachability==NetworkReachability.NotReachable)
                                                                                {
                                                                                    DialogUtils.showDialog(context,
                                                                                        true,
                                                                                        (context) =>
                                                                                        {
                                                                                            return new AudioPage.NetErrorTip();
                                                                                        });
                                                                                }
                                                                                else if(PlayerPrefs.GetInt(Constants.KEY_ONLY_WIFI_DL, 0) == 1
                                                                                        && Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                                                                                {
                                                                                    // When the wifi-only setting (KEY_ONLY_WIFI_DL,
                                                                                    // default 0) is 1 and the device is on mobile data,
                                                                                    // the download is queued only after the user
                                                                                    // confirms in AudioDlTip.
                                                                                    DialogUtils.showDialog(context,
                                                                                        true,
                                                                                        (context) =>
                                                                                        {
                                                                                            return new AudioPage.AudioDlTip(()=>{
                                                                                                // The song is marked waiting before it is written to
                                                                                                // the download table, so the stored row carries that
                                                                                                // status. Only then is it handed to the download
                                                                                                // loop.
                                                                                                song.dlStatus = Status.STATUS_WAITING;
                                                                                                Data.SqliteHelper.GetInstance().InsertDLAudioItem(song);

                                                                                                LoopDLUtil.GetInstance()._AddTask(song);
                                                                                            });
                                                                                        });
                                                                                }else {
                                                                                        // Any other connection queues the download at once
                                                                                        // with the same three steps, then flips _Downloaded
                                                                                        // so the icon switches to downloaded.
                                                                                        song.dlStatus = Status.STATUS_WAITING;
                                                                                        Data.SqliteHelper.GetInstance().InsertDLAudioItem(song);
                                                                                        LoopDLUtil.GetInstance()._AddTask(song);
                                                                                        setState(()=>
                                                                                        {
                                                                                            _Downloaded = !_Downloaded;
                                                                                        });
                                                                                }
                                                                            }
                                                                        }
                                                                        )),
                                                                        new Container(
                                                                        margin:EdgeInsets.only(left:3,right:12),
                                                                        child:new Text(
                                                                            "下载",
                                                                            style: new TextStyle(fontSize: 12,color: CColor.a7)
                                                                        )
                                                                    ),
                                                            }))
                                                ),
                                                new Offstage(
                                                    offstage: true,
                                                    child:new Container(
                                                        width:26,
                                                        height:16,
                                                        alignment:Alignment.center,
                                                        decoration: new BoxDecoration(
                                                            color: CColor.a2,
                                                            borderRadius: BorderRadius.all(3)
                                                        ),
                                                        child:new Text(
                                                                "试听",
                                                                textAlign: TextAlign.center,
                                                                style: new TextStyle(fontSize:10,color: Color.white)
                                                                )
                                                    )
                                                ),
                                                new GestureDetector(
                                                    child:new Container(
                                                        width: 48,
                                                        height:20,
                                                        margin:EdgeInsets.only(0,0,24,0),
                                                        child: Image.asset("ic_more_menu")
                                                    ),
                                                    onTap:()=>{
                                                        // Opening a row's menu records which row is expanded
                                                        // and reloads _Downloaded for that song in one
                                                        // rebuild. The Offstage above shows the action pill
                                                        // only where index equals expandItemIndex.
                                                        setState(()=>{
                                                            _Downloaded = isDownloaded(song);
                                                            expandItemIndex = index;
                                                        });
                                                    }
                                                ),
                                            })
                                    ),
                                    onTap: () =>
                                    {
                                        // The result list becomes the player's playlist before the
                                        // index is set, so index refers to this row's position in
                                        // that list.
                                        AudioPlayer.getInstance().setPlayList(datas);
                                        AudioPlayer.getInstance().setPlayerIndex(index);
                                        // Then pushes the player page on top of this search page.
                                        Navigator.of(context).push(new MaterialPageRoute(routeContext =>
                                        {
                                            return new AudioPage.AudioPlayerContent();
                                        }));
                                    }
                                );
                        }
                    );
            }
        }


        /// <summary>
        /// Answers from the download table by song id. It is called only when a row's menu opens,
        /// not on every build.
        /// </summary>
        private bool isDownloaded(Song song)
        {
            return SqliteHelper.GetInstance().CheckDLAudioItem(song.id);
        }

        /// <summary>
        /// -1 matches no row index, so every action pill starts hidden until a menu icon is tapped.
        /// </summary>
        private int expandItemIndex = -1;
        /// <summary>
        /// Starts a search for txt. The result is applied later in the request's completion
        /// callback, not before this method returns.
        /// </summary>
        private void _search(string txt)
        {
            // A null or empty query sends nothing and only clears the progress state. datas keeps
            // its previous value, so earlier results show again.
            if (string.IsNullOrEmpty(txt))
            {
                setState(()=>
                {
                    _searching = false;
                });
            }
            else
            {
                // The query text is appended directly to BaseIP.SEARCH to form the request URL.
                var request = UnityWebRequest.Get(BaseIP.SEARCH + txt);
                // The completion callback runs later on the main thread, possibly after the page
                // was popped; it reaches setState through context, so it returns when the state is
                // no longer mounted.
                request.SendWebRequest().completed += (AsyncOperation operation) =>
                {
                    if (!mounted) return;
                    // Only status 200 is parsed. Every other code, including 0 when no response
                    // arrived, goes to _setError.
                    if (request.responseCode == 200)
                    {
                        // The body bytes are read as UTF-8 text, passed through Utils._decrypt,
                        // and only then parsed as JSON into SongData.
                        string data = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);
                        data = Utils._decrypt(data);
                        SongData songData = JsonConvert.DeserializeObject<SongData>(data);
                        // A missing object, a missing list and an empty list are all handled like
                        // a failed request, so this path never stores an empty list in datas.
                        if (songData != null && songData.data != null && songData.data.Count > 0)
                        {
                            // The scope is entered because this callback comes from Unity's async
                            // operation, not from the widget framework.
                            using (WindowProvider.of(context).getScope())
                            {
                                setState(()=>
                                {
                                    // Both fields change in one setState, so the list replaces the
                                    // progress text in a single rebuild.
                                    datas = songData.data;
                                    _searching = false;
                                });
                            }
                        }else{
                            _setError();
                        }
                    }
                    else
                    {
                        _setError();
                    }
                };
            }
        }

        /// <summary>
        /// Shared failure path for a non-200 response and for a payload with no songs. It clears
        /// datas and ends the progress state, so _getResult shows the empty image.
        /// </summary>
        private void _setError()
        {
            // Like the success path, it enters the window scope because it runs from the request
            // callback.
            using (WindowProvider.of(context).getScope())
            {
                setState(()=>
                {
                    // no search info
                    datas = null;
                    _searching = false;
                });
            }
        }

    }
}
