/*
 * Shows the albums saved in the local SQLite database as a four-column grid of cover tiles, with a
 * loading text while the list is still null. initState copies the widget's edit mode and reads the
 * albums, and the widget later toggles edit mode through updateEditState. Tapping a tile opens
 * that album's audio page. In edit mode, each tile shows a delete badge that removes the album
 * from the list and the database.
 */
using System;
using System.Collections.Generic;
using Bean;
using Common;
using Data;
using Newtonsoft.Json;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Color = Unity.UIWidgets.ui.Color;
using Image = Unity.UIWidgets.widgets.Image;

namespace PageCollect
{
    class StatePageItemAlbum : State<PageItemAlbum>
    {

        /// <summary>
        /// Null means not loaded yet, and build then shows the loading text instead of the grid.
        /// </summary>
        private List<Album> datas;
        private bool isEditMode = false;
        public override void initState()
        {
            base.initState();
            // A page mounted again after its tab was left starts in the edit mode its widget keeps.
            isEditMode = widget.GetIsEditMode();
            GetAlbums();
        }

        /// <summary>
        /// Called by the owning widget after it flips its own flag, so the badges' visibility
        /// follows the widget's edit state.
        /// </summary>
        public void updateEditState(bool state)
        {
            setState(() => { isEditMode = state; });
        }
        public override Widget build(BuildContext context)
        {
            if(datas==null)
                return new Container(
                    alignment: Alignment.center,
                    color: Colors.white,
                    child:new Text("加载中...",style:new TextStyle(fontSize:16,color:CColor.a2))
                );
            // Four tiles per row, each square because the aspect ratio is 1.
            return new Container(color:Colors.white,child: GridView.count(
                crossAxisCount: 4,
                childAspectRatio:1,
                addAutomaticKeepAlives: true,
                addRepaintBoundaries: true,
                children: CreateItems()));
        }

        private List<Widget> CreateItems()
        {
            List<Widget> widgets = new List<Widget>();
            // Each album gets one tile, and the tap handlers capture that album so delete and open
            // act on it alone.
            foreach (var album in datas)
            {
                // The VIP tag shows only when the price converts to a number above zero, so a
                // price of 0 hides it and 9.9 shows it. On a badge tap, the database row is
                // deleted and the grid rebuilt only if the album was still in the list, so a
                // repeated tap does nothing.
                widgets.Add(new Container(padding:EdgeInsets.all(8),child:new GestureDetector(
                    child:new  Column(
                        children: new List<Widget>
                        {
                 new Stack(
                     alignment:Alignment.topRight,
                     overflow:Overflow.clip,
                     children: new List<Widget>
                     {
                         new Container(width:124,height:124,
                             child:new Stack(
                                 alignment:Alignment.topRight,
                                 overflow:Overflow.clip,
                                 children: new List<Widget>
                                 {
                                     new ClipRRect( borderRadius: BorderRadius.all(8), 
                                         child: Image.network(album.pic,height: 124, width: 124,fit:BoxFit.cover)
                                     ),
                                     new Offstage(
                                         offstage:!(Convert.ToDouble(album.price)>0),
                                         child:new Image(image: new AssetImage("ic_vip_tag"),width: 30,height: 20)
                                     )
                                 }
                             )),
                         new Offstage(
                             offstage:!isEditMode,
                             child: new Container(
                                 alignment:Alignment.topRight,
                                 width: 24,
                                 height:24,
                                 child:new GestureDetector(
                                     child: new Image(image: new AssetImage("ic_delete")),
                                     onTap: () => { if(datas.Remove(album)){SqliteHelper.GetInstance().DelAlbumItem(album.id);setState(() =>{ });} })))
                     }
                 ),
                 new Container(
                     width: 124,
                     padding: EdgeInsets.only(0, 4, 0, 0),
                     child: new Text( album.name, maxLines: 1, textAlign: TextAlign.center,softWrap: false,style:new TextStyle(color:CColor.a3,fontSize: 12)))
                        }),
                        onTap:()=>{
                            // Uses this state's context to push a full page, and the album is
                            // passed so the audio page shows its contents.
                            Navigator.of(context).push(new MaterialPageRoute(builder: (BuildContext context1) =>
                            {
                                return new AudioPage.AudioContent(album);
                            }));
                        })
                    ));
            }

            return widgets;
        }

        private void GetAlbums() {
            
            // The read is synchronous, so datas is filled before the call returns.
            List<Album> albums = SqliteHelper.GetInstance().GetAlbums();
            setState(()=>{datas=albums; });
        }
    }
}
