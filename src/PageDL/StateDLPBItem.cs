/*
 * Shows the book items stored in the local SQLite database as a four-column grid of rounded cover
 * images, each with its name beneath. initState copies the widget's edit flag and loads the list,
 * and the same list feeds every build. Tapping a tile first asks ParentControler whether play is
 * blocked; if so, a tip dialog appears, otherwise a PBTask dialog opens for that book. In edit
 * mode, a delete icon over each cover removes the item from the in-memory list and from the
 * database, then rebuilds. updateEditState lets whoever holds this state turn the delete icons on
 * or off.
 */
using System.Collections.Generic;
using Common;
using Data;
using Newtonsoft.Json;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine;
using Color = Unity.UIWidgets.ui.Color;
using Container = Unity.UIWidgets.widgets.Container;
using DialogUtils = Unity.UIWidgets.material.DialogUtils;
using Image = Unity.UIWidgets.widgets.Image;
using ScrollPhysics = Unity.UIWidgets.widgets.ScrollPhysics;
using Text = Unity.UIWidgets.widgets.Text;

namespace PageDL
{
    class StateDLPBItem : State<DLPBItem>
    {
        /// <summary>
        /// The tiles are built from this list, and the delete handler removes entries from it in
        /// place, so the next build drops the tile without reloading.
        /// </summary>
        private List<Bean.BookItem> datas;

        private bool isEditMode = false;

        /// <summary>
        /// Wrapping the assignment in setState rebuilds every tile, which flips each Offstage
        /// around the delete icon.
        /// </summary>
        public void updateEditState(bool state)
        {
            setState(() => { isEditMode = state; });
        }

        public override void initState()
        {
            base.initState();
            // A page mounted again after its tab was left starts in the edit mode its widget keeps.
            isEditMode = widget.GetIsEditMode();
            _GetData();
        }

        public override Widget build(BuildContext context)
        {
            // With an aspect ratio of 1, each cell is square, and spacing is zero because each
            // tile adds its own 8px margin.
            return GridView.count(crossAxisCount: 4,
                crossAxisSpacing: 0f,
                mainAxisSpacing: 0f,
                childAspectRatio: 1f,
                children: _createItems());
        }

        private List<Widget> _createItems()
        {
            List<Widget> list = new List<Widget>();
            // The tap handlers below capture _item, and C# gives each foreach iteration its own
            // variable, so every handler acts on its own book.
            foreach (var _item in datas)
            {
                list.Add(new Container(
                    margin: EdgeInsets.all(8f),
                    child: new GestureDetector(child: new Column(
                        mainAxisAlignment: MainAxisAlignment.start,
                        crossAxisAlignment: CrossAxisAlignment.center,
                        mainAxisSize: MainAxisSize.max,
                        children: new List<Widget>()
                        {
                            new Stack(
                                alignment: Alignment.topRight,
                                fit: StackFit.loose,
                                overflow: Overflow.clip,
                                children: new List<Widget>()
                                {
                                    new Container(
                                        width: 124, height: 124,
                                        child: new ClipRRect(
                                            borderRadius: BorderRadius.all(8f),
                                            clipBehavior: Clip.antiAlias,
                                            child: Image.network(url: _item.pic, width: 124, height: 124,
                                                fit: BoxFit.cover))
                                    ),
                                    new Offstage(
                                        offstage: !isEditMode,
                                        child: new Container(
                                            alignment: Alignment.topRight,
                                            width: 24, height: 24,
                                            child:
                                            new GestureDetector(child:
                                                Image.asset("ic_delete"),
                                                onTap: () =>
                                                {
                                                    // Remove returns false once the item is already
                                                    // gone, so a second tap on the same icon does not
                                                    // send a second database delete.
                                                    if (datas.Remove(_item))
                                                    {
                                                        SqliteHelper.GetInstance().DelBookItem(_item.id);
                                                        // The list has already been changed, so the empty
                                                        // callback only asks for a rebuild.
                                                        setState(() => { });
                                                    }
                                                }))
                                    )
                                }),
                            new Container(
                                width: 124,
                                margin: EdgeInsets.only(left: 0, top: 4f, right: 0f, bottom: 0f),
                                alignment: null,
                                child: new Text(textAlign: TextAlign.center,
                                    data: _item.name,
                                    maxLines: 1,
                                    softWrap: false,
                                    overflow: TextOverflow.ellipsis,
                                    style: new TextStyle(
                                        fontSize: 12,
                                        color: CColor.a3,
                                        inherit: true
                                    ))),
                        }),
                        onTap: () =>
                        {
                            // Either condition blocks play. When both hold, the ternary shows the
                            // banned-time-period message, because _IsInControlTime is tested
                            // first; only an exceeded daily duration gives the other text.
                            var isOut = new ParentControler.ParentControler()._IsOutOfPlayerDuration();
                            var _IsInControlTime = new ParentControler.ParentControler()._IsInControlTime();
                            if (isOut || _IsInControlTime)
                            {
                                DialogUtils.showDialog(context: this.context, barrierDismissible: true,
                                    builder: (context) => new ParentControler.ControllerTip(
                                        _IsInControlTime ? "当前处于禁止播放时间段" : "当前已超出今日可播放时长"));
                                // Returning here keeps the book dialog from opening on top of the
                                // tip.
                                return;
                            }

                            // barrierDismissible lets a tap outside the PBTask dialog close it.
                            DialogUtils.showDialog(context: this.context, barrierDismissible: true,
                                builder: (context) => new PictureBook.PBTask(_item));
                        })));
            }

            return list;
        }

        void _GetData()
        {
            // This runs from initState, so each time the page is mounted again it reads the
            // current rows from the database.
            datas = SqliteHelper.GetInstance()._GetAllBooks();
            setState(() => { });
        }
    }
}
