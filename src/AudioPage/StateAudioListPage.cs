/*
 * Shows albums as a tappable grid of cover tiles, or a centered loading message while the album
 * list is null. The list is handed to the state's constructor, so the owner creating this state
 * supplies the data. build picks between the two views, and createItems builds one tile per album.
 * Tapping a tile pushes a page showing that album's AudioContent.
 */
using System.Collections.Generic;
using Bean;
using Common;
using Unity.UIWidgets.engine;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Color = Unity.UIWidgets.ui.Color;
using Image = Unity.UIWidgets.widgets.Image;

namespace AudioPage {
   internal class StateAudioListPage : State<AudioListPage>
   {
      /// <summary>
      /// Set only in the constructor in this class; a null value is what selects the loading view.
      /// </summary>
      private List<Album> albums;

      public StateAudioListPage(List<Album> datas)
      {
         albums = datas;
      }
      
      public override void initState()
      {
         base.initState();
      }
      
      public override Widget build(BuildContext context)
      {
         // A null list shows the loading text. An empty list falls through to an empty grid
         // instead.
         if (albums == null)
         {
            return new Container(
               color: Color.white, 
               child: new Center(
                  child: new Text("加载中...", 
                     style: new TextStyle(true, color: CColor.a2, fontSize: 16f, decoration: TextDecoration.none))));
         }
         // Four tiles per row, with 8 points of padding on the left and right only.
         return new Container(
            child: GridView.count(
               scrollDirection: Axis.vertical,
               children: createItems(),
               crossAxisCount: 4,
               padding: EdgeInsets.only(8, 0, 8, 0)
            )
         );
      }

      /// <summary>
      /// Produces exactly one tile per album, in list order. The grid shows them in that order,
      /// filling each row of four left to right.
      /// </summary>
      private List<Widget> createItems()
      {
         var ret = new List<Widget>();
         foreach (var album in albums)
         {
            ret.Add(new Container(
               margin: EdgeInsets.all(8f),
               child: new GestureDetector(
                  child: new Column(children: new List<Widget>
                     {
                        new Container(
                           width: 124,
                           height: 124,
                           child: new Stack(alignment: Alignment.topRight, children: new List<Widget>
                           {
                              new ClipRRect(
                                 borderRadius: BorderRadius.all(8f),
                                 child: Image.network(album.pic, width: 124f, height: 124f, fit: BoxFit.cover)),
                              new Offstage(
                                 offstage: !(System.Convert.ToDouble(album.price) > 0),
                                 child: Image.asset(
                                    "ic_vip_tag", 
                                    width: null,
                                    height: 30, 
                                    scale: 20, 
                                    colorBlendMode: BlendMode.srcIn)
                              )
                           })
                        ),
                        new Container(
                           width: 124,
                           margin: EdgeInsets.only(0, 4, 0, 0),
                           child: new Text(album.name, 
                              style: new TextStyle(
                                 true, color: CColor.a3, fontSize: 12f, 
                                 fontFamily: null, fontStyle: null, 
                                 decoration: TextDecoration.none
                              ), 
                              textAlign: TextAlign.center,
                              softWrap: false,
                              overflow: TextOverflow.ellipsis,
                              maxLines: 1)
                        ),
                     }),
                  onTap: () => {
                     // Navigates through the State's own context property, since createItems takes
                     // no BuildContext parameter.
                     Navigator.of(context).push(new MaterialPageRoute(
                        (_) => new AudioContent(album)
                     ));
                  }
               )
            ));
         }

         return ret;
      }
   }
}
