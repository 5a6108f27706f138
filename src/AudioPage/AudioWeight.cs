/*
 * Shows the current playlist as a white side panel and keeps its highlighted row in step with the
 * player. The state reads the playing song and the playlist once from the AudioPlayer singleton in
 * initState and subscribes to its OnPlayingItemChanged event. Each event stores the new song
 * through setState, so the list rebuilds with that row coloured differently. Tapping a row hands
 * its index back to the player through setPlayerIndex, and dispose removes the event handler. The
 * playlist is not read again after initState, so the rows show the list as it was when the dialog
 * was built.
 */
using System;
using System.Collections.Generic;
using Bean;
using Common;
using Unity.UIWidgets.animation;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.gestures;
using AudioManager;
using Unity.UIWidgets.scheduler;

namespace AudioPage
{
    #region AudioPlayingListDialog
    /// <summary>
    /// Configuration-free widget; createState supplies the state that holds the playlist snapshot
    /// and the highlighted song.
    /// </summary>
    public class AudioPlayingListDialog : StatefulWidget
    {
        public override State createState()
        {
            return new StateAudioPlayingListDialog();
        }
    }
    internal class StateAudioPlayingListDialog : SingleTickerProviderStateMixin<AudioPlayingListDialog>
    {
        /// <summary>
        /// Song whose row is highlighted; it may be null, which the row colouring checks before it
        /// compares ids.
        /// </summary>
        Song playingItem;
        /// <summary>
        /// Playlist captured in initState and only read afterwards; when it is null, itemCount
        /// makes the list empty instead of indexing it.
        /// </summary>
        List<Song> datas; 
        public override void initState()
        {
            base.initState();
            playingItem = AudioManager.AudioPlayer.getInstance().getPlayingItem();
            datas = AudioManager.AudioPlayer.getInstance().getPlaylist();
            // The handler stays attached until dispose; without the matching removal, the
            // singleton would keep calling into this state after it is gone.
            AudioPlayer.getInstance().OnPlayingItemChanged += _OnPlayingItem;
        }
        public override void dispose()
        {
            base.dispose();
            // A method group converts to delegates that compare equal, so this -= finds and
            // removes the handler added in initState.
            AudioPlayer.getInstance().OnPlayingItemChanged -= _OnPlayingItem;
        }
        void _OnPlayingItem(Song song)
        {
            // setState runs inside the window scope taken from this widget's context, which
            // UIWidgets expects when a state change comes from a callback outside its own event
            // handling.
            using (WindowProvider.of(context).getScope())
            {
                setState(() =>
                {
                    // Only the highlighted song changes here; datas is left as it was, so rows
                    // keep their order and numbering.
                    playingItem = song;
                });
            }
        }
        public override Widget build(BuildContext context)
        {
            // With its maximum main-axis size, the outer column centres the panel vertically, and
            // crossAxisAlignment end pushes it to the right edge. The 370x292 box rounds only the
            // corners given 8 in BorderRadius.only. Inside it, the header uses its text plus 34
            // above and 30 below, and the Expanded list takes the rest of the height.
            return new Column(children: new List<Widget>
            {
                new Container(
                    width: 370,
                    height: 292,
                    alignment: new Alignment(1.0f, 0.0f),
                    padding: EdgeInsets.only(right:17),
                    decoration: new BoxDecoration(
                        color: Color.white,
                        borderRadius: BorderRadius.only(8, null, null, 8)
                    ) ,
                    child: new Column(
                        children: new List<Widget>
                        {
                            new Container(
                                alignment: Alignment.topLeft,
                                margin: EdgeInsets.only(36,34,0,30),
                                child: new Text("播放列表",style:new TextStyle(true,CColor.a3,fontSize:14))
                                ),
                            new Expanded(
                                child: ListView.builder(
                                    shrinkWrap: true,
                                    dragStartBehavior: DragStartBehavior.start,
                                    itemBuilder: (BuildContext context1, int index) => {
                                        // index stays below datas.Count because itemCount sets
                                        // that bound; when datas is null the count is 0, so this
                                        // line never runs.
                                        Song song = datas[index];
                                        // Each row is 48 high. It holds a 1-based number (index 0
                                        // shows "1"), a title cut to one line with an ellipsis
                                        // inside a width of 250, and a badge that offstage true
                                        // keeps out of layout and painting. The title uses
                                        // CColor.a2 when its id equals playingItem's id and
                                        // CColor.a3 otherwise, so every row is a3 while
                                        // playingItem is null.
                                        return new GestureDetector(
                                            onTap: ()=>{
                                                // Sends the row's position in datas to the player.
                                                // The highlight moves only when the player raises
                                                // OnPlayingItemChanged, not directly from this tap.
                                                AudioManager.AudioPlayer.getInstance().setPlayerIndex(index);
                                            },
                                            child: new Container(
                                                height: 48,
                                                child: new Row(
                                                    children: new List<Widget>
                                                    {
                                                        new Container(
                                                           margin: EdgeInsets.only(37, 0, 24, 0),
                                                           child: new Text( (index +1).ToString(), style: new TextStyle(
                                                               true,
                                                               fontSize: 12,
                                                               color: CColor.a3
                                                           ))
                                                        ),
                                                        new Container(
                                                            width : 250,
                                                            child : new Text(  song.title,  softWrap: false, overflow: TextOverflow.ellipsis,maxLines:1  , style: new TextStyle(
                                                              true,
                                                               fontSize: 15,
                                                               color: playingItem != null && playingItem.id.Equals(song.id) ? CColor.a2 : CColor.a3
                                                            ))
                                                        ),
                                                        new Offstage(
                                                            offstage : true,
                                                            child : new Container(
                                                                alignment : Alignment.center,
                                                                width : 26,
                                                                height : 16,
                                                                decoration : new BoxDecoration(
                                                                    color : CColor.a2,
                                                                    borderRadius : BorderRadius.all(3)
                                                                ),
                                                                child : new Text(
                                                                    "试听",
                                                                    textAlign: TextAlign.center,
                                                                    style : new TextStyle(
                                                                        true,
                                                                        fontSize : 10,
                                                                        color : Color.white
                                                                    )
                                                                    
                                                                )
                                                                
                                                            )
                                                            
                                                        )
                                                    },
                                                    mainAxisAlignment : MainAxisAlignment.start,
                                                    crossAxisAlignment : CrossAxisAlignment.center
                                                )
                                            )
                                              
                                              
                                            )
                                            
                                        ;
                                    },
                                    itemCount: datas == null ? 0:datas.Count
                                )
                            )
                            ,
                        },
                        mainAxisAlignment : MainAxisAlignment.start,
                        mainAxisSize : MainAxisSize.max,
                        crossAxisAlignment : CrossAxisAlignment.center
                        )
                )
                
            },
            mainAxisAlignment : MainAxisAlignment.center,
            mainAxisSize : MainAxisSize.max,
            crossAxisAlignment: CrossAxisAlignment.end

            );


        }

    }
    #endregion
}
