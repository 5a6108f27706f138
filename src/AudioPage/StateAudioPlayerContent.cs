/*
 * Drives a now-playing page for the shared AudioPlayer. When the state starts, it copies the
 * current track, play state, mode and progress into fields, then keeps them current through four
 * player events that initState subscribes and dispose removes. Each handler writes its field
 * inside setState, so build redraws artwork, title, lyrics, controls and the seek bar from those
 * fields alone. Taps flow the other way: transport buttons call the player and leave icon changes
 * to its events, while the heart and download buttons write to SqliteHelper and set their own
 * flags. One LrcView instance receives each track's lyrics and every progress tick.
 */
using System;
using System.Collections.Generic;
using AudioManager;
using Bean;
using Common;
using Data;
using LRC;
using DL;
using Unity.UIWidgets.animation;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine;
using TextStyle = Unity.UIWidgets.painting.TextStyle;
using Image = Unity.UIWidgets.widgets.Image;
using Color = Unity.UIWidgets.ui.Color;

namespace AudioPage {
    /// <summary>
    /// Holds the page's mirror of the player's state. Fields are only ever assigned from player
    /// events, database checks or the page's own buttons, never read back from the player during
    /// build.
    /// </summary>
    class StateAudioPlayerContent : State<AudioPlayerContent> {
        /// <summary>
        /// Track shown on the page. initState sets it, and _OnPlayingItem replaces it only when a
        /// song with a different id arrives.
        /// </summary>
        Song playingItem;
        /// <summary>
        /// Chooses the play or pause artwork. A tap never changes it directly; it waits for
        /// _OnPlayingState.
        /// </summary>
        bool isPlaying;
        /// <summary>
        /// Compared against the AudioPlayer mode constants in getPlayerModeIcon.
        /// </summary>
        string playerMode;
        /// <summary>
        /// Duration in milliseconds used as the slider's maximum. It starts at 100, so the slider
        /// has a usable range before the first progress event replaces it.
        /// </summary>
        int totalDuration = 100;
        /// <summary>
        /// Position in milliseconds. It starts at 0, which formatDuration renders as "00:00".
        /// </summary>
        int currentDuration;
        /// <summary>
        /// Whether the current track is stored as a favourite. checkCollectState sets it from the
        /// database, and the heart toggle also sets it.
        /// </summary>
        bool isCollected;
        /// <summary>
        /// Selects which of the two icons _getDlState shows. It is true once the track has a row in
        /// the download table or has just been queued.
        /// </summary>
        bool _Downloaded;
        /// <summary>
        /// Single lyrics widget reused across tracks. Update swaps in a new track's lyrics, and
        /// UpdateProgress moves the highlight.
        /// </summary>
        LrcView lrcView;


        /// <summary>
        /// Reads the player's current values before subscribing to its events, so the first build
        /// already matches the player. isDownloaded dereferences playingItem.id here, so a playing
        /// item must exist when the page opens.
        /// </summary>
        public override void initState() {
            base.initState();
            // Guards against replacing an LrcView that already exists, so only one instance is fed
            // lyrics and progress.
            if (lrcView == null) {
                lrcView = new LrcView();
            }

            playingItem = AudioPlayer.getInstance().getPlayingItem();
            isPlaying = AudioPlayer.getInstance().isPlaying();
            playerMode = AudioPlayer.getInstance().getPlayerMode();
            // Runs synchronously despite being async, because it has no await, so isCollected is
            // set before the first build.
            checkCollectState();
            _Downloaded = isDownloaded(playingItem);

            if (lrcView != null) {
                // Loads the starting track's lyrics keyed by its id, which is the same key
                // _OnPlayingItem uses when the track changes.
                lrcView.Update(playingItem.id, playingItem.lrc);   
            }

            // Each handler added here is removed in dispose with the same method group. Without
            // that, the singleton player would keep calling setState on a disposed state.
            AudioPlayer.getInstance().OnPlayingItemChanged += this._OnPlayingItem;
            AudioPlayer.getInstance().OnPlayModeChanged += this._OnPlayingMode;
            AudioPlayer.getInstance().OnProgressChanged += this._OnPlayingProgress;
            AudioPlayer.getInstance().OnPlayStateChanged += this._OnPlayingState;
        }

        /// <summary>
        /// Refreshes everything that depends on the track identity: the song, the download flag and
        /// the lyrics. It also re-reads the favourite flag.
        /// </summary>
        void _OnPlayingItem(Song song) {
            // A stop reports no song; the page keeps the last track and the stop goes on to the device.
            if (song == null) return;
            // Every state change from this callback runs inside the window scope taken from this
            // state's context, as in the progress and play-state handlers.
            using (WindowProvider.of(this.context).getScope()) {
                // Comparing ids skips repeated reports of the same track. Without this check, the
                // lyrics would be reloaded and the database queried again for no change.
                if (this.playingItem != null && this.playingItem.id.Equals(song.id)) {
                    return;
                }

                this.setState(() => {
                    this.playingItem = song;
                    this._Downloaded = this.isDownloaded(playingItem);
                    if (lrcView != null) {
                        lrcView.Update(playingItem.id, playingItem.lrc);  
                    }
                });
                // Stays outside the setState above because checkCollectState calls setState itself
                // after reading the database.
                this.checkCollectState();
            }
        }



        /// <summary>
        /// Stores the new mode. The next build maps it to an icon through getPlayerModeIcon, which
        /// is how the mode button's tap becomes visible.
        /// </summary>
        void _OnPlayingMode(string mode) {
            this.setState(() => { this.playerMode = mode; });
        }

        /// <summary>
        /// Receives total and current positions in milliseconds. Both go into one setState, so the
        /// slider value and maximum change together.
        /// </summary>
        void _OnPlayingProgress(int total, int current) {
            using (WindowProvider.of(this.context).getScope()) {
                this.setState(() => {
                    this.totalDuration = total;
                    this.currentDuration = current;
                });
                if (lrcView != null) {
                    // Advances the lyrics highlight with the same position the slider shows. This
                    // happens outside setState, since LrcView handles its own progress update.
                    lrcView.UpdateProgress(current);   
                }
            }
        }

        /// <summary>
        /// This is the only place isPlaying changes after initState. The play button reflects the
        /// player's confirmed state rather than the tap.
        /// </summary>
        void _OnPlayingState(bool state) {
            using (WindowProvider.of(this.context).getScope()) {
                this.setState(() => { this.isPlaying = state; });
            }
        }

        /// <summary>
        /// Sets isCollected from the favourites table for the current track's id, or to false when
        /// there is no track.
        /// </summary>
        async void checkCollectState() {

            if (this.playingItem != null) {
                var state = SqliteHelper.GetInstance().CheckAudioCollectState(this.playingItem.id);
                this.setState(() => { this.isCollected = state; });
            }
            else {
                this.setState(() => { this.isCollected = false; });
            }
        }

        /// <summary>
        /// Detaches all four handlers that initState added, so later player events no longer reach
        /// this state.
        /// </summary>
        public override void dispose() {
            base.dispose();
            AudioPlayer.getInstance().OnPlayingItemChanged -= this._OnPlayingItem;
            AudioPlayer.getInstance().OnPlayModeChanged -= this._OnPlayingMode;
            AudioPlayer.getInstance().OnProgressChanged -= this._OnPlayingProgress;
            AudioPlayer.getInstance().OnPlayStateChanged -= this._OnPlayingState;
        }

        public override Widget build(BuildContext context) {
            // Lays out a vertical list with three parts: a back arrow, a row of artwork with
            // actions beside title and lyrics, and a bottom stack of transport buttons over the
            // seek bar.
            return new Container(
                color: Color.white,
                child: new ListBody(
                    children: new List<Widget> {
                        new Container(
                            alignment: Alignment.topLeft,
                            margin: EdgeInsets.only(24, 24, 0, 0),
                            child: new GestureDetector(
                                child: Image.asset("ic_arrow_gray",
                                    width: 24,
                                    height: 24),
                                onTap: () => {
                                    // Leaves the page by popping the current route. Playback is
                                    // untouched, because dispose only unsubscribes.
                                    Navigator.of(context).pop();
                                })
                        ),
                        new Container(
                            height: 212,
                            child: new Row(
                                children: new List<Widget> {
                                    new Column(
                                        children: new List<Widget> {
                                            new Container(
                                                decoration: new BoxDecoration(
                                                    borderRadius: BorderRadius.all(8)
                                                ),
                                                child: Image.network(playingItem != null ? playingItem.pic : "",
                                                    width: 124,
                                                    height: 124)),
                                            new SizedBox(
                                                width: 124,
                                                height: 28,
                                                child: new Row(
                                                    children: new List<Widget> {
                                                        new SizedBox(
                                                            width: 24,
                                                            height: 24,
                                                            child:
                                                            new TapBox(isCollected, "ic_heart_active",
                                                                "ic_heart_unactive",
                                                                isActive => {
                                                                    // The database is written directly from the toggle.
                                                                    // isCollected follows the heart, so the heart state
                                                                    // is rebuilt from the database on the next track
                                                                    // change.
                                                                    setState(() => { isCollected = isActive; });
                                                                    // isActive is the heart's new state. Turning it on
                                                                    // inserts the whole Song, and turning it off deletes
                                                                    // by id.
                                                                    if (isActive) {
                                                                        SqliteHelper.GetInstance().InsertAudioItem(playingItem);
                                                                    }
                                                                    else {
                                                                        SqliteHelper.GetInstance().DelAudioItem(playingItem.id);
                                                                    }
                                                                })
                                                        ),
                                                        new SizedBox(
                                                            width: 24,
                                                            height: 24,
                                                            child: new GestureDetector(
                                                                child: this._getDlState(),
                                                                onTap: () => {
                                                                    // A tap on an already-downloaded track does nothing,
                                                                    // so a track is never queued twice from this page.
                                                                    if (!_Downloaded) {
                                                                        // The network type decides the path. 0 shows a
                                                                        // network error dialog, type 1 with the wifi-only
                                                                        // preference set to 1 asks for confirmation first,
                                                                        // and any other case queues the download at once.
                                                                        var type = Common.Utils._getNetWorkType();
                                                                        if (type == 0) {
                                                                            // Shows the error tip and queues nothing, so
                                                                            // _Downloaded stays false and the tap can be
                                                                            // retried.
                                                                            Unity.UIWidgets.material.DialogUtils.showDialog(context, true,
                                                                                context1 => { return new NetErrorTip(); });
                                                                        }
                                                                        else {
                                                                            // The preference defaults to 0 when it has never
                                                                            // been stored, so confirmation is only asked once it
                                                                            // is set to 1.
                                                                            if (PlayerPrefs.GetInt(Common.Constants.KEY_ONLY_WIFI_DL, 0) ==
                                                                                1 && type == 1) {
                                                                                // Everything in the AudioDlTip callback runs only on
                                                                                // confirmation. Dismissing the dialog leaves the
                                                                                // track unqueued and the icon unchanged.
                                                                                Unity.UIWidgets.material.DialogUtils.showDialog(context, true,
                                                                                    context1 => new AudioDlTip(() => {
                                                                                        // The status is set before the insert so the stored
                                                                                        // download row carries STATUS_WAITING.
                                                                                        playingItem.dlStatus =
                                                                                            Status.STATUS_WAITING;
                                                                                        SqliteHelper.GetInstance()
                                                                                            .InsertDLAudioItem(playingItem);
                                                                                        // Hands the same Song object to the download loop
                                                                                        // after the database row exists.
                                                                                        LoopDLUtil.GetInstance()
                                                                                            ._AddTask(playingItem);
                                                                                        // Shows the downloaded icon once the track is
                                                                                        // queued, even though the transfer has only been
                                                                                        // queued.
                                                                                        setState(() => { _Downloaded = true; });
                                                                                    }));
                                                                            }
                                                                            else {
                                                                                // Same queueing steps as the confirmed path: mark as
                                                                                // waiting, store the row, then add the download
                                                                                // task.
                                                                                playingItem.dlStatus = Status.STATUS_WAITING;
                                                                                SqliteHelper.GetInstance()
                                                                                    .InsertDLAudioItem(playingItem);
                                                                                // The task is added after the row is stored, in the
                                                                                // same order as the confirmed path.
                                                                                LoopDLUtil.GetInstance()._AddTask(playingItem);
                                                                                // This direct path flips the downloaded icon at
                                                                                // once; the confirmed path through AudioDlTip sets it
                                                                                // when the listener confirms.
                                                                                setState(() => { _Downloaded = !_Downloaded; });
                                                                            }
                                                                        }
                                                                    }
                                                                })
                                                        ),
                                                        new SizedBox(
                                                            width: 24,
                                                            height: 24,
                                                            child: new GestureDetector(
                                                                child: Image.asset("ic_share"),
                                                                onTap: () => {
                                                                    // Shares the current track's title and url.
                                                                    Common.Utils._share(playingItem.title, playingItem.url);
                                                                })
                                                        ),
                                                    },
                                                    mainAxisAlignment: MainAxisAlignment.spaceBetween
                                                )),
                                        },
                                        mainAxisAlignment: MainAxisAlignment.center
                                    ),
                                    new Column(
                                        children: new List<Widget> {
                                            new Container(
                                                width: 300,
                                                height: 24,
                                                child: new Row(
                                                    children: new List<Widget> {
                                                        new Text(
                                                            playingItem != null ? playingItem.title : "",
                                                            style: new TextStyle(
                                                                fontSize: 15,
                                                                color: CColor.a3,
                                                                decoration: TextDecoration.none),
                                                            softWrap: false,
                                                            overflow: TextOverflow.ellipsis,
                                                            maxLines: 1),
                                                        new Offstage(
                                                            offstage: true,
                                                            child: new Container(
                                                                width: 26,
                                                                height: 16,
                                                                alignment: Alignment.center,
                                                                decoration: new BoxDecoration(
                                                                    color: CColor.a2,
                                                                    borderRadius: BorderRadius.all(3)
                                                                ),
                                                                child: new Text("试听",
                                                                    style: new TextStyle(
                                                                        color: Color.white,
                                                                        fontSize: 10,
                                                                        decoration: TextDecoration.none),
                                                                    textAlign: TextAlign.center)
                                                            )
                                                        )
                                                    },
                                                    mainAxisAlignment: MainAxisAlignment.center,
                                                    crossAxisAlignment: CrossAxisAlignment.center
                                                )
                                            ),
                                            new Container(
                                                color: Colors.white,
                                                width: 300,
                                                height: 180,
                                                child: lrcView
                                            ),
                                        },
                                        mainAxisAlignment: MainAxisAlignment.start
                                    ),
                                },
                                mainAxisAlignment: MainAxisAlignment.spaceEvenly
                            )
                        ),
                        new Container(
                            width: null,
                            height: 100,
                            child: new Stack(
                                children: new List<Widget> {
                                    Image.asset("ic_b_circle",
                                        width: null,
                                        height: null,
                                        fit: BoxFit.fitWidth,
                                        alignment: Alignment.bottomCenter),
                                    new Container(
                                        alignment: Alignment.topCenter,
                                        width: null,
                                        height: 100,
                                        child: new Row(
                                            children: new List<Widget> {
                                                new Container(
                                                    margin: EdgeInsets.only(0, 30, 0, 0),
                                                    child: new GestureDetector(
                                                        child: Image.asset(
                                                            this.getPlayerModeIcon(),
                                                            width: 50,
                                                            height: 50),
                                                        onTap: () => {
                                                            // Only asks the player to change mode. The icon
                                                            // updates when OnPlayModeChanged reaches
                                                            // _OnPlayingMode.
                                                            AudioPlayer.getInstance()
                                                                .updatePlayerMode();
                                                        })
                                                ),
                                                new Container(
                                                    margin: EdgeInsets.only(0, 15, 0, 0),
                                                    child: new GestureDetector(
                                                        child: Image.asset("ic_previous",
                                                            width: 50,
                                                            height: 50),
                                                        onTap: () => {
                                                            // Track changes from here come back through
                                                            // OnPlayingItemChanged, which refreshes artwork,
                                                            // title, lyrics and flags.
                                                            AudioPlayer.getInstance()
                                                                .playPrevious(true);
                                                        })
                                                ),
                                                new SizedBox(
                                                    width: 63,
                                                    height: 63,
                                                    child: new GestureDetector(
                                                        child: Image.asset(
                                                            isPlaying ? "ic_playing" : "ic_paused"),
                                                        onTap: () => {
                                                            // Picks the action from the last state the player
                                                            // reported. A double tap before the event arrives
                                                            // sends the same command twice.
                                                            if (isPlaying) {
                                                                // Pausing is requested here; the icon swaps only
                                                                // after _OnPlayingState reports the change.
                                                                AudioPlayer.getInstance()
                                                                    .pause();
                                                            }
                                                            else {
                                                                // Resumes playback rather than restarting the track.
                                                                AudioPlayer.getInstance().resume();
                                                            }
                                                        })),
                                                new Container(
                                                    margin: EdgeInsets.only(0, 15, 0, 0),
                                                    child: new GestureDetector(
                                                        child: Image.asset("ic_next",
                                                            width: 50,
                                                            height: 50),
                                                        onTap: () => {
                                                            // Same flow as previous: the new track arrives
                                                            // through _OnPlayingItem.
                                                            AudioPlayer.getInstance()
                                                                .playNext(true);
                                                        })),
                                                new Container(
                                                    margin: EdgeInsets.only(0, 30, 0, 0),
                                                    child: new GestureDetector(
                                                        child: Image.asset("ic_playlist",
                                                            width: 50,
                                                            height: 50),
                                                        onTap: () => {
                                                            // Opens the playing list as a general dialog that
                                                            // _GetPageRouteBuilder builds, with a 500 ms
                                                            // transition.
                                                            Unity.UIWidgets.material.DialogUtils.showGeneralDialog(context,
                                                                this._GetPageRouteBuilder, true, null,
                                                                TimeSpan.FromMilliseconds(500), (context1, animation, secondaryAnimation, child) => {
                                                                        // Shifts the dialog by one minus the animation
                                                                        // value, measured in its own width. At 0 it sits one
                                                                        // full width to the right, at 0.5 it is half on
                                                                        // screen, and at 1 it is in place, so it slides in
                                                                        // from the right.
                                                                        return new FractionalTranslation(
                                                                            translation: new Offset(1.0f - animation.value, 0.0f),
                                                                            child: child
                                                                        );
                                                                    }
                                                            );
                                                        })
                                                ),
                                            },
                                            mainAxisAlignment: MainAxisAlignment.spaceAround,
                                            crossAxisAlignment: CrossAxisAlignment.start
                                        )
                                    ),
                                    new Container(
                                        alignment: Alignment.topCenter,
                                        margin: EdgeInsets.only(134, 56, 134, 8),
                                        height: 16,
                                        child: new Row(
                                            children: new List<Widget> {
                                                new Text(formatDuration(currentDuration),
                                                    style: new TextStyle(
                                                        fontSize: 12,
                                                        color: CColor.a9,
                                                        decoration: TextDecoration.none)),
                                                new Container(
                                                    width: 268,
                                                    child: new SliderTheme(
                                                        data: new SliderThemeData(
                                                            trackHeight: 4,
                                                            activeTrackColor: CColor.a9,
                                                            inactiveTrackColor: CColor.a10,
                                                            disabledActiveTrackColor: CColor.a9,
                                                            disabledInactiveTrackColor: Colors.transparent,
                                                            activeTickMarkColor: Colors.transparent,
                                                            inactiveTickMarkColor: Colors.transparent,
                                                            disabledActiveTickMarkColor: Colors.transparent,
                                                            disabledInactiveTickMarkColor: Colors.transparent,
                                                            thumbColor: CColor.a9,
                                                            disabledThumbColor: Colors.transparent,
                                                            overlayColor: Colors.transparent,
                                                            valueIndicatorColor: Colors.transparent,
                                                            trackShape: new RectangularSliderTrackShape(2f),
                                                            tickMarkShape: new RoundSliderTickMarkShape(2f),
                                                            thumbShape: new RoundSliderThumbShape(6f, 6),
                                                            overlayShape: new RoundSliderOverlayShape(16),
                                                            valueIndicatorShape: new RoundSliderOverlayShape(16),
                                                            showValueIndicator: ShowValueIndicator.never,
                                                            valueIndicatorTextStyle: new TextStyle(
                                                                inherit: true,
                                                                color: Colors.transparent
                                                            )
                                                        ),
                                                        child: new Slider(
                                                            value: currentDuration,
                                                            onChanged: (v) => {
                                                                // Seeks on every change while dragging and converts
                                                                // the slider's float to whole milliseconds. For
                                                                // example, 61234.7 becomes 61235.
                                                                AudioPlayer.getInstance().seekTo(System.Convert.ToInt32(v));
                                                                // Moves the thumb and the elapsed label at once
                                                                // instead of waiting for the next progress event,
                                                                // which then overwrites currentDuration with the
                                                                // player's value.
                                                                setState(()=>{
                                                                    currentDuration = System.Convert.ToInt32(v);
                                                                });
                                                            },
                                                            min: 0,
                                                            max: totalDuration==0?1:totalDuration,
                                                            divisions: 0,
                                                            activeColor: CColor.a9,
                                                            inactiveColor: CColor.a10)
                                                    )
                                                ),
                                                new Text(formatDuration(totalDuration),
                                                    style: new TextStyle(
                                                        fontSize: 12,
                                                        color: CColor.a9,
                                                        decoration: TextDecoration.none)),
                                            },
                                            mainAxisAlignment: MainAxisAlignment.spaceAround,
                                            crossAxisAlignment: CrossAxisAlignment.center
                                        )
                                    ),
                                },
                                fit: StackFit.loose,
                                overflow: Overflow.clip
                            )
                        )
                    },
                    mainAxis: Axis.vertical
                )
            );
        }

        /// <summary>
        /// Stacks both download icons and hides one with Offstage, because the two offstage flags
        /// are opposite values of _Downloaded and exactly one icon is laid out.
        /// </summary>
        Widget _getDlState() {
            return new Stack(
                fit: StackFit.loose,
                overflow: Overflow.clip,
                children: new List<Widget> {
                    new Offstage(
                        offstage: _Downloaded,
                        child: Image.asset("ic_download")
                    ),
                    new Offstage(
                        offstage: !_Downloaded,
                        child: Image.asset("ic_downloaded")
                    ),
                }
            );
        }

        /// <summary>
        /// Builder passed to showGeneralDialog. It ignores its context and animations and returns a
        /// new AudioPlayingListDialog each time.
        /// </summary>
        public Widget _GetPageRouteBuilder(BuildContext context, Animation<float> animation,
            Animation<float> secondaryAnimation) {
            return new AudioPlayingListDialog();
        }

        /// <summary>
        /// Maps the mode string to an icon name by equality. Any mode that matches none of the
        /// three constants shows the cycle icon.
        /// </summary>
        public string getPlayerModeIcon() {
            if (playerMode.Equals(AudioPlayer.PLAYER_MODE_CYCLE)) {
                return "ic_cycle";
            }

            if (playerMode.Equals(AudioPlayer.PLAYER_MODE_RANDOM)) {
                return "ic_random";
            }

            if (playerMode.Equals(AudioPlayer.PLAYER_MODE_SINGLE)) {
                return "ic_single";
            }

            return "ic_cycle";
        }

        /// <summary>
        /// Formats milliseconds as mm:ss, or hh:mm:ss once there is at least one hour, padding each
        /// part to two digits. For example, 185000 gives 3 min 5 s, shown as "03:05", and 3723000
        /// gives "01:02:03".
        /// </summary>
        string formatDuration(int duration) {
            if (duration == 0) {
                return "00:00";
            }

            // The day modulus drops whole days, so 25 hours (90000000 ms) shows as "01:00:00".
            int hour = (duration % (1000 * 60 * 60 * 24)) / (1000 * 60 * 60);
            int min = (duration % (1000 * 60 * 60)) / (1000 * 60);
            // Leftover milliseconds below a second are truncated by integer division, so 59999
            // gives 59 s and shows as "00:59".
            int sec = (duration % (1000 * 60)) / 1000;

            if (hour > 0) {
                return (hour <= 9 ? "0" + System.Convert.ToString(hour) : System.Convert.ToString(hour)) + ":"
                       + (min <= 9 ? "0" + System.Convert.ToString(min) : System.Convert.ToString(min)) + ":"
                       + (sec <= 9 ? "0" + System.Convert.ToString(sec) : System.Convert.ToString(sec));
            }

            return (min <= 9 ? "0" + System.Convert.ToString(min) : System.Convert.ToString(min)) + ":"
                   + (sec <= 9 ? "0" + System.Convert.ToString(sec) : System.Convert.ToString(sec));
        }

        /// <summary>
        /// Returns whether the download table already holds a row for the song's id; the heart uses
        /// a separate favourites check.
        /// </summary>
        bool isDownloaded(Song song) {
            return SqliteHelper.GetInstance().CheckDLAudioItem(song.id);
        }
    }
}
