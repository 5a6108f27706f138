/*
 * Shows one shelf page of picture books as a four-column grid and opens the tapped book. On init
 * it requests the page's list from BaseIP.SHEET_DATA plus the widget's _id. The response text is
 * run through Utils._decrypt, parsed as PBookItems, and stored in datas under setState. Until
 * datas is set, build shows only a loading text. A tap checks price and payment first, then the
 * ParentControler limits, before a PBTask dialog is shown.
 */
using System;
using System.Collections.Generic;
using Bean;
using Common;
using Newtonsoft.Json;
using Pay;
using ParentControler;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using Image = Unity.UIWidgets.widgets.Image;
using TextStyle = Unity.UIWidgets.painting.TextStyle;

namespace PictureBook
{
    /// <summary>
    ///     绘本分页数据
    /// </summary>
    internal class _StatePBPageItem : State<PBPageItem>
    {
        /// <summary>
        ///     书籍路径
        /// </summary>
        public AssetReference _bookStorageRef;

        /// <summary>
        ///     数据
        /// </summary>
        public List<BookItem> datas;

        /// <summary>
        /// Fetching starts once here, so each new state loads its page a single time.
        /// </summary>
        public override void initState()
        {
            base.initState();
            _getPageData();
        }

        public override void dispose()
        {
            base.dispose();
        }

        public override Widget build(BuildContext context)
        {
            // datas stays null on a failed or empty response, so this loading text then remains on
            // screen.
            if (datas == null)
            {
                return new Center(
                    child: new Text("加载中...")
                );
            }

            return new Container(
                color: Colors.white,
                child: GridView.count(
                    crossAxisCount: 4,
                    children: _getBooks()
                )
            );
        }

        /// <summary>
        /// Builds one tile per book: a 124×124 rounded cover, an optional VIP tag, and a one-line
        /// ellipsized name.
        /// </summary>
        private List<Widget> _getBooks()
        {
            var bookList = new List<Widget>();
            // datas is non-null here because build returns early while it is null.
            foreach (var _book in datas)
                bookList.Add(
                    new Container(
                        padding: EdgeInsets.all(8.0f),
                        child: new GestureDetector(
                            child: new Column(
                                crossAxisAlignment: CrossAxisAlignment.center,
                                verticalDirection: VerticalDirection.down,
                                children:
                                new List<Widget>
                                {
                                    new Container(
                                        width: 124,
                                        height: 124,
                                        child: new Stack(
                                            alignment: Alignment.topRight,
                                            fit: StackFit.loose,
                                            overflow: Overflow.clip,
                                            children: new List<Widget>
                                                      {
                                                          new ClipRRect(
                                                              borderRadius: BorderRadius.all(8.0f),
                                                              clipBehavior: Clip.antiAlias,
                                                              child: Image.network(_book.pic, width: 124,
                                                                  height: 124,
                                                                  fit: BoxFit.cover)
                                                          ),
                                                          new Offstage(
                                                              offstage: !(Convert.ToDouble(_book.price) > 0),
                                                              child: Image.asset("ic_vip_tag", width: 30, height: 20)
                                                          )
                                                      }
                                        )
                                    ),
                                    new Container(
                                        width: 124,
                                        padding: EdgeInsets.only(top: 4.0f),
                                        child: new Text(_book.name, maxLines: 1, textAlign: TextAlign.center,
                                            softWrap: false, overflow: TextOverflow.ellipsis,
                                            style: new TextStyle(fontSize: 12, color: CColor.a3)
                                        )
                                    )
                                }),
                            onTap: () =>
                                   {
                                       // The pay tip appears only when all three hold: the price
                                       // is above zero, there is no subscription, and this book id
                                       // is not bought. A price of 0 skips straight to the playing
                                       // checks, as does a 9.9 book already paid for.
                                       if (Convert.ToDouble(_book.price) > 0 &&
                                           !PayTool.GetInstance()._isSubscribedState() &&
                                           !PayTool.GetInstance()._isHavePayed(_book.id))
                                           DialogUtils.showDialog(context, false,
                                               (context) => new PayTipDialog(_book.name, _book.price, _book.id));
                                       else
                                       {
                                           // Each check builds its own ParentControler and reads
                                           // its result at tap time, so the limits are current for
                                           // each tap.
                                           var _IsOutOfPlayerDuration =
                                               new ParentControler.ParentControler()
                                                   ._IsOutOfPlayerDuration();
                                           var _IsInControlTime =
                                               new ParentControler.ParentControler()
                                                   ._IsInControlTime();
                                           // If both limits hit at once, the message names the
                                           // forbidden time period, because the condition tests
                                           // _IsInControlTime first.
                                           if (_IsOutOfPlayerDuration || _IsInControlTime)
                                           {
                                               DialogUtils.showDialog(context, true, context =>
                                                   new ControllerTip(_IsInControlTime
                                                       ? "当前处于禁止播放时间段"
                                                       : "当前已超出今日可播放时长")
                                               );
                                           }
                                           else
                                           {
                                               // Only reached when the book is free or paid for and
                                               // neither parental limit applies.
                                               DialogUtils.showDialog(context, true,
                                                   (context) => new PBTask(_book));
                                           }
                                       }
                                   }
                        )
                    )
                );

            return bookList;
        }

        /// <summary>
        ///     获取分页书籍数据
        /// </summary>
        private void _getPageData()
        {
            // The page id from the widget is appended directly to the sheet address to form the
            // request.
            var request = UnityWebRequest.Get(BaseIP.SHEET_DATA + widget._id);
            request.SendWebRequest().completed += operation =>
            {
                // The page may be gone (another tab chosen, or the shelf left) before the response
                // arrived; the request is released on every path.
                if (!mounted)
                {
                    request.Dispose();
                    return;
                }
                // Any other status code leaves datas unchanged and only releases the request.
                if (request.responseCode == 200)
                {
                    var result = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);
                    // The body must be decrypted before it can be parsed, because the payload
                    // arrives as an encrypted UTF-8 string.
                    result = Utils._decrypt(result);
                    var _pbook = JsonConvert.DeserializeObject<PBookItems>(result);
                    // A null result, a missing list or an empty list keeps the loading view
                    // instead of showing an empty grid.
                    if (_pbook != null && _pbook.data != null && _pbook.data.Count > 0)
                        using (WindowProvider.of(context).getScope())
                        {
                            // The state change is made inside the window scope because it comes
                            // from a web request callback, not from the widget's own frame.
                            setState(() => { datas = _pbook.data; });
                        }
                }
                request.Dispose();
            };
        }
    }
}
