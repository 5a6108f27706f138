/*
 * Builds the collected-audio tab: a reorderable list of songs read from SqliteHelper, where edit
 * mode swaps each row's position number for a delete button and reveals an order icon. Reorders
 * and deletions are written to the database. A reorder then reloads the whole list, while a delete
 * only removes the song from the in-memory list and rebuilds. Tapping a title hands the list and
 * the song's index to AudioPlayer and opens the player page. PageItemPB keeps its single state
 * object so edit-mode toggles from outside reach it.
 */
using System;
using System.Collections.Generic;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.widgets;
using Bean;
using Common;
using Data;
using AudioManager;
using Text = Unity.UIWidgets.widgets.Text;
using UIImage = Unity.UIWidgets.widgets.Image;

namespace  PageCollect
{
    class StatePageItemAudio : State<PageItemAudio>
    {
        /// <summary>
        /// Songs in the order the database returns them; positions in this list are the indexes
        /// used for reordering, row numbering and playback.
        /// </summary>
        private List<Song> datas;
        private bool isEditMode = false;

        public override void initState()
        {
            base.initState();
            // A page mounted again after its tab was left starts in the edit mode its widget keeps.
            isEditMode = widget.GetIsEditMode();
            // getDatas has no await, so it finishes here and datas is set before the first build;
            // getItems would throw on a null list.
            getDatas();
        }

        /// <summary>
        /// Called from outside to switch edit mode; setState rebuilds every row so each Offstage
        /// picks up the new flag.
        /// </summary>
        public void updateEditState(bool state)
        {
            setState(() =>
            {
                isEditMode = state;
            });
        }

        public override Widget build(BuildContext context)
        {
            return new ReorderableListView(
                children: getItems(),
                onReorder: (oldIndex, newIndex) =>
                {
                    // ReorderableListView gives newIndex as a slot counted before the dragged row
                    // is removed, so a downward move is one too high: dragging row 1 below row 3
                    // reports 4, corrected to 3.
                    if (newIndex > oldIndex)
                    {
                        newIndex--;
                        
                        // Downward and upward moves use separate database calls, each given the
                        // song id and both positions; equal indexes write nothing.
                        SqliteHelper.GetInstance().MoveAudioItemDown(datas[oldIndex].id,oldIndex,newIndex);
                    }else if (oldIndex > newIndex)
                    {
                        SqliteHelper.GetInstance().MoveAudioItemUp(datas[oldIndex].id,oldIndex,newIndex);
                    }
                    
                    // The list is reloaded from the database instead of moving the item in datas,
                    // so the shown order is whatever the database now holds.
                    getDatas();
                }
            );
           
        }

        List<Widget> getItems()
        {
            List<Widget> items = new List<Widget>();
            // Each row is keyed by the song id so ReorderableListView can follow rows while they
            // are dragged.
            foreach (var song in datas)
            {
                items.Add(new Container(
                    key: new ValueKey<String>(song.id),
                    height: 48,
                    child: new Row(
                    mainAxisAlignment: MainAxisAlignment.spaceBetween,
                    children: new List<Widget>
                    {
                        new Row(
                            children: new List<Widget>
                            {
                                new Container(
                                    height: 48,
                                    width: 48,
                                    alignment: Alignment.center,
                                    margin: EdgeInsets.only(54,0,20,0),
                                    child: new Stack(
                                        fit: StackFit.loose,
                                        overflow: Overflow.clip,
                                        children: new List<Widget>
                                        {
                                            new Offstage(
                                                offstage: !isEditMode,
                                                child: new GestureDetector(
                                                    child: UIImage.asset("ic_delete",width: 24, height: 24),
                                                    onTap: () =>
                                                    {
                                                        // Remove compares by reference with the captured
                                                        // Song, so the database delete and rebuild happen
                                                        // only while this exact object is still in datas;
                                                        // the empty setState just forces the rebuild.
                                                        if (datas.Remove(song))
                                                        {
                                                            SqliteHelper.GetInstance().DelAudioItem(song.id);
                                                            setState(() =>
                                                            {
                                                                
                                                            });
                                                        }
                                                    }
                                                    
                                                )
                                            ),
                                            new Offstage(
                                                offstage: isEditMode,
                                                child: new Text(
                                                    Convert.ToString(datas.IndexOf(song) + 1),
                                                    style: new TextStyle(fontSize: 12f, color: CColor.a3)
                                                )
                                            )
                                        }
                                    )
                                ),
                                new GestureDetector(
                                    child: new Text(
                                            song.title, 
                                            style: new TextStyle(
                                                fontSize: 15f, 
                                                color: CColor.a3),
                                            maxLines: 1,
                                            softWrap: false, 
                                            overflow: TextOverflow.ellipsis
                                        ),
                                    onTap: () =>
                                    {
                                        // IndexOf is evaluated at tap time, so the start index
                                        // matches the list as it stands when the title is tapped.
                                        AudioPlayer.getInstance().setPlayList(datas);
                                        AudioPlayer.getInstance().setPlayerIndex(datas.IndexOf(song));
                                        Navigator.of(context).push(new MaterialPageRoute(
                                            builder: (context1) =>
                                            {
                                                return new AudioPage.AudioPlayerContent();
                                            }));
                                    }
                                )
                            }
                        ),
                        new Container(
                            height: 48,
                            width: 48,
                            alignment: Alignment.center,
                            margin: EdgeInsets.fromLTRB(8, 0, 55, 0),
                            child: new Offstage(
                                offstage: !isEditMode,
                                child: new GestureDetector(
                                    child: UIImage.asset("ic_order", width: 24, height: 24),
                                    onTap: () =>
                                    {
                                    }
                                )
                            )
                        )
                    }
                )));
            }
            return items;
        }

        /// <summary>
        /// Despite async there is no await: the database read and the state update both complete
        /// before this returns. setState runs inside the scope of the window found through context.
        /// </summary>
        async void getDatas()
        {
            var songs = SqliteHelper.GetInstance().GetSongs();
            using (WindowProvider.of(context).getScope())
            {
                setState(() =>
                {
                    datas = songs;
                });
            }
        }
    }

    /// <summary>
    /// A second page holding the same edit-mode flag as the audio page, with a state that shows
    /// only placeholder text.
    /// </summary>
    public class PageItemPB : StatefulWidget
    {
        /// <summary>
        /// Edit mode as seen by the page that owns this widget; the state's copy changes only
        /// through updateEditState.
        /// </summary>
        private bool isEditMode;
        private StatePageItemPB pagePB;
        
        /// <summary>
        /// Caches the state so updateEditState can reach it; before createState runs, updateEditState
        /// only flips the flag.
        /// </summary>
        public override State createState()
        {
            if (pagePB == null)
            {
                pagePB = new StatePageItemPB();
            }
            return pagePB;
        }

        public bool GetIsEditMode()
        {
            return isEditMode;
        }

        public void updateEditState()
        {
            // Toggles the flag here and passes the new value down to the state once it exists.
            isEditMode = !isEditMode;
            if (pagePB != null)
            {
                pagePB.updateEditState(isEditMode);
            }
        }
    }

    class StatePageItemPB : State<PageItemPB> {
        /// <summary>
        /// Starts false and changes only when PageItemPB passes a new value down.
        /// </summary>
        private bool isEditMode = false;

        public void updateEditState(bool state)
        {
            setState(() =>
            {
                isEditMode = state;
            });
        }

        /// <summary>
        /// Renders a fixed placeholder text.
        /// </summary>
        public override Widget build(BuildContext context)
        {
            return new Text(
                "pb"
            );

        }
    }
}
