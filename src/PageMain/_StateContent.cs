/*
 * Loads a list of content sections from the server once and shows it as a white scrolling list in
 * which each of the first four sections gets its own hand-built layout. initState starts
 * getContent; when the response arrives, it is UTF-8 decoded, passed through Utils._decrypt,
 * deserialized into FindData and stored in _data through setState, which triggers build. build
 * hands section n to getFirst, getSecond, getThird or getFourth, and these use shared helpers to
 * turn each FinderItem into a tappable tile. Every tile's tap goes to _HandleEvent, which opens an
 * audio page or a picture-book dialog depending on the item's type.
 */
using System.Collections.Generic;
using AudioPage;
using Bean;
using Common;
using UnityEngine;
using UnityEngine.Networking;
using Unity.UIWidgets.material;
using Unity.UIWidgets.ui;
using Newtonsoft.Json;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;

namespace PageMain
{
    /// <summary>
    /// State for MainContent; _data is the only state it keeps, and it is written once, from the
    /// network callback in getContent.
    /// </summary>
    class _StateContent : State<MainContent>
    {
        /// <summary>
        /// Null until getContent receives a 200 response whose decoded data list is non-empty, so
        /// whenever it is non-null, data.Count is at least 1. If the request fails or returns
        /// nothing usable, it stays null and the loading text is shown for as long as this state
        /// lives.
        /// </summary>
        private FindData _data;

        public override void initState()
        {
            base.initState();
            // The fetch starts only here, once per state, so later rebuilds reuse _data and never
            // refetch.
            getContent();
        }

        public override Widget build(BuildContext context)
        {
            // The placeholder is a plain Container, while the loaded view below is wrapped in
            // Expanded, so the widget's shape changes once data arrives.
            if (_data == null)
                return new Container(
                    alignment: Alignment.center,
                    color: Colors.white,
                    child: new Center(
                        child: new Text("数据加载中...",
                            style: new TextStyle(
                                color: CColor.a2,
                                fontSize: 14
                            ))));
            // Expanded only works as a child of a Row, Column or Flex, so this content assumes
            // MainContent is placed directly inside one of them.
            return new Expanded(
                child: new Container(color: Colors.white, child: ListView.builder(
                    shrinkWrap: true,
                    itemBuilder: (context1, index) =>
                    {
                        // Section n is drawn from _data.data[n], and itemCount equals the list
                        // size. With 2 sections only getFirst and getSecond run; with 6 sections
                        // the last two rows show the "unknown" text.
                        if (index == 0)
                            return getFirst(_data.data[0]);
                        if (index == 1)
                            return getSecond(_data.data[1]);
                        if (index == 2)
                            return getThird(_data.data[2]);
                        if (index == 3)
                            return getFourth(_data.data[3]);
                        return new Center(child: new Text("unknown"));
                    },
                    itemCount: _data.data.Count
                ))
                );
        }
        
        /// <summary>
        /// Builds a header with the section name and one large rounded image of the section's first
        /// item. _finder.data must hold at least one item, because data[0] is read directly both
        /// for the image and for the tap.
        /// </summary>
        Widget getFirst(Bean.Finder _finder)
        {
            return new Container(
                width: 299,
                height: 309,
                padding: EdgeInsets.all(24),
                child: new Column(
                    mainAxisAlignment: MainAxisAlignment.spaceBetween,
                    crossAxisAlignment: CrossAxisAlignment.start,     
                    children: new List<Widget>()
                    {
                        new Text(_finder.zh_name , style: new TextStyle(color: CColor.a3, fontSize: 12)),
                        new GestureDetector(
                            child: new ClipRRect(
                                borderRadius: BorderRadius.all(radius: 8),
                                child: Image.network(_finder.data[0].long_pic, width: 276, height: 276,fit: BoxFit.cover)
                            ),
                            onTap: () =>
                            {
                                _HandleEvent(_finder.data[0]);
                            }),
                    }
                )
            );
        }

        /// <summary>
        /// Builds a header row and a wrapping set of round-image tiles from CreateGridItems, one
        /// per item, with 8 px spacing in both directions.
        /// </summary>
        Widget getSecond(Bean.Finder _finder)
        {
            return new Container(
                width: 239,
                height: 309,
                padding: EdgeInsets.only(0,24,0,24),
                child: new Column(
                    mainAxisAlignment: MainAxisAlignment.spaceBetween,
                    crossAxisAlignment: CrossAxisAlignment.start,     
                    children: new List<Widget>()
                    {
                        new Row(
                            mainAxisAlignment: MainAxisAlignment.spaceBetween,     
                            crossAxisAlignment: CrossAxisAlignment.center,    
                            children: new List<Widget>()
                            {
                                new Text(_finder.zh_name, style: new TextStyle(color: CColor.a3, fontSize: 12)),
                                new Offstage(
                                    offstage: true,
                                    child: new GestureDetector(
                                        child: Image.asset("ic_search", width: 36, height: 36),
                                        onTap: () =>
                                        {
                                            // Because the surrounding Offstage has offstage set to
                                            // true, the icon is neither painted nor hit-tested, so
                                            // this navigation to SearchPage cannot be triggered as
                                            // the code stands.
                                            Navigator.of(context).push(new MaterialPageRoute(
                                                builder: context1 => {
                                                    return new Search.SearchPage();
                                                }
                                            ));
                                        }
                                    )
                                )
                            }
                        ),
                        new Wrap(
                            spacing: 8,
                            runSpacing: 8,
                            children: CreateGridItems(_finder.data)
                        ),
                    }
                )
            );
        }
        
        /// <summary>
        /// Builds a titled section whose body comes from getTypes with type 1: a wide banner for
        /// the first item, then two-column cards for the rest, with 4 px gaps.
        /// </summary>
        Widget getThird(Bean.Finder _finder)
        {
            return new Container(
                width: 625,
                height: 359,
                padding: EdgeInsets.only(24,0,24,0),
                child: new Column(
                    mainAxisAlignment: MainAxisAlignment.start,     
                    crossAxisAlignment: CrossAxisAlignment.start,     
                    children: new List<Widget>()
                    {
                        new Container(
                            alignment: Alignment.topLeft,
                            padding: EdgeInsets.only(0,26,0,16),
                            child: new Text(_finder.zh_name, style: new TextStyle(color: CColor.a3 ,fontSize: 12))
                        ),
                        new Wrap(
                            spacing: 4,
                            runSpacing: 4,
                            children: getTypes(_finder, 1)
                        ),
                    }
                )
            );
        }
        
        /// <summary>
        /// Lays out the first item as a tall image on the left, via _getFirstItem, and the
        /// remaining items in a 400x268 horizontal grid with two rows, from getTypes type 2. With
        /// NeverScrollableScrollPhysics, items that do not fit the grid's box cannot be reached by
        /// scrolling.
        /// </summary>
        Widget getFourth(Bean.Finder _finder)
        {
            return new Container(
                width: 625,
                height: 359,
                padding: EdgeInsets.only(0,0,24,0),
                child: new Column(
                    mainAxisAlignment: MainAxisAlignment.start,     
                    crossAxisAlignment: CrossAxisAlignment.start,     
                    children: new List<Widget>()
                    {
                        new Container(
                            padding: EdgeInsets.only(0,26,0,16),
                            child: new Text( _finder.zh_name, style: new TextStyle(color: CColor.a3,fontSize: 12))
                        ),
                        new Row(
                            crossAxisAlignment: CrossAxisAlignment.start,
                            children: new List<Widget>()
                            {
                                _getFirstItem(_finder.data),
                                new Container(
                                    width: 400,
                                    height: 268,
                                    child: GridView.count(
                                        scrollDirection: Axis.horizontal,
                                        crossAxisCount: 2,
                                        mainAxisSpacing: 4,
                                        crossAxisSpacing: 4,
                                        childAspectRatio: 447f/300f,
                                        physics: new NeverScrollableScrollPhysics(),
                                        shrinkWrap: true,
                                        children: getTypes(_finder, 2))
                                )
                            }
                        ),
                    }
                )
            );
        }

        /// <summary>
        /// Returns a 202x268 tappable image of the first item, with a 4 px right margin separating
        /// it from the grid. A null or empty list yields an empty Text instead, so the Row still
        /// receives a non-null child.
        /// </summary>
        Widget _getFirstItem(List<FinderItem> _items)
        {
            if (_items != null && _items.Count > 0)
            {
                FinderItem item = _items[0];
                return new GestureDetector(
                    child:
                    new Container(
                        width: 202,
                        height: 268,
                        margin: EdgeInsets.only(0,0,4,0),
                        child: new ClipRRect(
                            borderRadius: BorderRadius.all(radius: 8),
                            child: Image.network(item.long_pic, fit: BoxFit.cover))
                    ),
                    onTap: () =>
                    {
                        _HandleEvent(item);
                    });
            }
            // A Row child list cannot hold null, so an empty Text serves as an invisible filler.
            return new Text("", style: new TextStyle());
        }

        /// <summary>
        /// Creates one tile per item: a 100x100 circular image above a single-line name that is cut
        /// with an ellipsis. datas must not be null, because foreach would throw on it.
        /// </summary>
        List<Widget> CreateGridItems(List<FinderItem> datas)
        {
            List<Widget> widgets = new List<Widget>();
            foreach (var item in datas)
            {
                // The foreach variable is scoped to each iteration in C#, so each onTap closure
                // captures its own item.
                widgets.Add(new GestureDetector(
                    child: new Column(
                        mainAxisAlignment: MainAxisAlignment.spaceBetween,     
                        crossAxisAlignment: CrossAxisAlignment.center,     
                        children: new List<Widget>(){
                            new ClipOval(
                                child: 
                                    Image.network(item.pic, width: 100, height: 100)),
                            new Container(
                                width: null,
                                height: null,
                                padding: EdgeInsets.only(0,8,0,8),
                                child: new Text(item.name, style: new TextStyle(color: CColor.a3, fontSize: 12), 
                                    maxLines: 1, softWrap:false, overflow: TextOverflow.ellipsis))
                        }),
                    onTap: () =>
                    {
                        _HandleEvent(item);
                    }));
            }
            return widgets;
        }

        /// <summary>
        /// Chooses the tile builder for a section: type 1 gives banner plus cards, type 2 gives
        /// grid cards that skip item 0. A null data list or any other type value yields an empty
        /// list, so the enclosing Wrap or GridView renders nothing.
        /// </summary>
        List<Widget> getTypes(Finder finder, int type)
        {
            if (finder.data == null)
                return new List<Widget>();
            if(type == 1)
                return _CreateViewType1(finder.data);
            if(type == 2)
                return _CreateViewType2(finder.data);
            return new List<Widget>();
        }

        /// <summary>
        /// Turns the items into banner and card widgets for the Wrap in getThird, in list order.
        /// </summary>
        List<Widget> _CreateViewType1(List<FinderItem> _items)
        {//第三类样式
            List<Widget> _widgets = new List<Widget>();
            for (int i = 0; i < _items.Count; i++)
            {
                // item is copied into a local declared inside the loop, so each tap closure keeps
                // its own item instead of sharing the loop counter i.
                FinderItem item = _items[i];
                // The banner width is chosen to fill one Wrap row exactly: two 197 px cards plus
                // the 4 px spacing give 197 + 4 + 197 = 398. The cards therefore fall two per row
                // beneath it.
                if (i == 0)
                {
                    _widgets.Add(new GestureDetector(
                        child: 
                        new Container(
                            width: 398,
                            height: 132,
                            child: new ClipRRect(
                                borderRadius: BorderRadius.all(radius: 8),
                                child: Image.network(item.long_pic, fit: BoxFit.cover)
                            )),
                        onTap: () =>
                        {
                            _HandleEvent(item);
                        }));
                }
                else
                {
                    // Each card stacks a 110 px image with rounded top corners over a 22 px name
                    // strip with rounded bottom corners, giving 132 px in total.
                    _widgets.Add(new GestureDetector(
                        child: new Column(
                            mainAxisAlignment: MainAxisAlignment.center,     
                            crossAxisAlignment: CrossAxisAlignment.center,     
                            children: new List<Widget>()
                            {
                                new Container(
                                    width: 197,
                                    height: 110,
                                    child: new ClipRRect(
                                        borderRadius: BorderRadius.only(topLeft: Radius.circular(8), topRight: Radius.circular(8)),
                                        child: Image.network(item.long_pic, fit: BoxFit.cover)
                                    )),
                                new Container(
                                    width: 197,
                                    height: 22,
                                    alignment: Alignment.center,
                                    decoration: new BoxDecoration
                                    (
                                        color: CColor.a14,
                                        borderRadius: BorderRadius.only(bottomLeft: 8, bottomRight: 8)
                                    ),
                                    child: new Text(item.name,style: new TextStyle(color:CColor.a3,fontSize: 12),
                                        softWrap:false,maxLines:1,overflow: TextOverflow.ellipsis)
                                )
                            }),
                        onTap: () =>
                        {
                            _HandleEvent(item);
                        }));
                }

            }
            return _widgets;
        }

        /// <summary>
        /// Builds the cards for the horizontal grid in getFourth.
        /// </summary>
        List<Widget> _CreateViewType2(List<FinderItem> _items)
        {
            List<Widget> _widgets = new List<Widget>();
            // Starts at 1 because item 0 is already shown by _getFirstItem beside this grid.
            for (int i = 1; i < _items.Count; i++)
            {
                FinderItem item = _items[i];
                // The card height matches one grid row: the grid is 268 px tall with two rows and
                // a 4 px gap, so each row gets (268 - 4) / 2 = 132 px, which equals the 110 px
                // image plus the 22 px name strip.
                _widgets.Add(new GestureDetector(
                    child: new Column(
                        mainAxisAlignment: MainAxisAlignment.center,     
                        crossAxisAlignment: CrossAxisAlignment.center,     
                        children: new List<Widget>()
                        {
                            new Container(
                                width: 197,
                                height: 110,
                                decoration: new BoxDecoration
                                (
                                    borderRadius: BorderRadius.only(topLeft: 8, topRight: 8)
                                ),
                                child: new ClipRRect(
                                    borderRadius: BorderRadius.only(topLeft: Radius.circular(8), topRight: Radius.circular(8)),
                                    child: Image.network(item.long_pic, fit: BoxFit.cover)
                                )),
                            new Container(
                                width: 197,
                                height: 22,
                                alignment: Alignment.center,
                                decoration: new BoxDecoration
                                (
                                    color: CColor.a14,
                                    borderRadius: BorderRadius.only(bottomLeft: 8, bottomRight: 8)
                                ),
                                child: new Text(item.name,style: new TextStyle(color: CColor.a3,fontSize: 12),
                                    softWrap:false,maxLines:1,overflow: TextOverflow.ellipsis)
                            )
                        }),
                    onTap: () =>
                    {
                        _HandleEvent(item);
                    }));

            }

            return _widgets;
        }

        /// <summary>
        /// Routes a tapped item by its type field: 2 pushes an AudioContent2 page for the item, and
        /// 3 opens a PBTask dialog. Any other type does nothing. The two checks are independent,
        /// but a single value can match only one of them.
        /// </summary>
        void _HandleEvent(FinderItem _item)
        {
            if (_item.type == 2)
            {
                Navigator.of(context).push(new MaterialPageRoute(
                    builder: (context) =>
                    {
                        return new AudioPage.AudioContent2(_item);
                    }));
            }

            if (_item.type == 3)
            {
                // PBTask takes a BookItem, so the item's id, pic and name are copied into a new
                // one, and its type is set to the constant 3 rather than copied.
                var _book = new BookItem();
                _book.id = _item.id;
                _book.pic = _item.pic;
                _book.name = _item.name;
                _book.type = 3;
                // The true argument and the builder are passed straight to DialogUtils.showDialog;
                // this dialog is built from the local _book, not from the tapped item.
                DialogUtils.showDialog(context, true, (context1) =>
                {
                    return new PictureBook.PBTask(_book);
                });
            }
        }

        /// <summary>
        /// Sends a GET to BaseIP.FINDER and returns at once. The work happens in the completed
        /// callback, which runs after the response or failure arrives.
        /// </summary>
        void getContent()
        {
            var request = UnityWebRequest.Get(BaseIP.FINDER);
            request.SendWebRequest().completed += operation =>
            {
                // The user may have left the screen before the response arrived.
                if (!mounted)
                {
                    // The request is also released on this early exit, because the Dispose at the
                    // end of the callback is skipped by the return.
                    request.Dispose();
                    return;
                }
                // Any status other than 200 is ignored: _data is not touched, so the loading text
                // stays.
                if (request.responseCode == 200) 
                {
                    // The body is read as raw bytes and decoded as UTF-8, then passed through
                    // Utils._decrypt, so the text handed to JsonConvert is the output of that call
                    // rather than the raw response.
                    var json = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);
                    json = Utils._decrypt(json);
                    var _findData = JsonConvert.DeserializeObject<FindData>(json);
                    // Empty or missing section lists are treated like a failed load, which keeps
                    // the rule that a non-null _data always has at least one section.
                    if (_findData != null && _findData.data != null && _findData.data.Count > 0)
                    {
                        // This callback runs outside UIWidgets' own event handling, so setState is
                        // called inside the window's scope taken from this context.
                        using (WindowProvider.of(context).getScope())
                        {
                            setState(() => { _data = _findData; });
                        }
                    }
                }
                // Releases the request after a handled response, whether or not the data was
                // accepted.
                request.Dispose();
            };
        }
    }
}
