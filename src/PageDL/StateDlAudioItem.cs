/*
 * Shows the locally stored download list as rows, each with a delete button or row number, the
 * title and a status area, and lets the user play, pause, cancel, resume or delete entries. The
 * rows come from SqliteHelper once, when the state starts. The download loop's status and progress
 * events only trigger a rebuild; each rebuild re-reads every row's status and percent from the
 * database, so the event values themselves are not shown. Tapping a row gives the whole list and
 * that row's index to AudioPlayer and pushes the player page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AudioManager;
using AudioPage;
using Bean;
using Common;
using Data;
using DL;
using Unity.UIWidgets.animation;
using Unity.UIWidgets.engine;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine;
using Canvas = Unity.UIWidgets.ui.Canvas;
using Color = Unity.UIWidgets.ui.Color;
using Image = Unity.UIWidgets.widgets.Image;
using MainAxisAlignment = Unity.UIWidgets.rendering.MainAxisAlignment;
using MainAxisSize = Unity.UIWidgets.rendering.MainAxisSize;
using Overflow = Unity.UIWidgets.rendering.Overflow;
using Rect = Unity.UIWidgets.ui.Rect;
using Text = Unity.UIWidgets.widgets.Text;
using TextStyle = Unity.UIWidgets.painting.TextStyle;

namespace PageDL
{
    class StateDlAudioItem : State<DLAudioItem>
    {
        /// <summary>
        /// Null until GetDatas runs, and build treats null as zero rows. Deleting a row removes it
        /// from this same list, which is also the list a row tap hands to AudioPlayer.setPlayList.
        /// </summary>
        private List<Song> datas;

        private bool isEditMode;
        static UnityEngine.Object obj = new UnityEngine.Object();
        /// <summary>
        /// Both download callbacks assign it inside setState, and that assignment is what schedules
        /// the rebuild that refreshes the status cells.
        /// </summary>
        private string _processingId;
        /// <summary>
        /// Each row has a pair of Offstage widgets that read isEditMode in opposite ways, so
        /// flipping it swaps every row between its delete icon and its 1-based number.
        /// </summary>
        public void updateEditState(bool state)
        {
            setState(() =>
            {
                isEditMode = state;
            });
        }
        public override void initState()
        {
            base.initState();
            // A page mounted again after its tab was left starts in the edit mode its widget keeps.
            isEditMode = widget.GetIsEditMode();
            // These handlers are attached to a singleton and must be removed in dispose; otherwise
            // the loop would keep calling setState on a state that is no longer mounted.
            LoopDLUtil.GetInstance()._dlStatus += DlStatusCallback;
            LoopDLUtil.GetInstance()._dlProgress += DlProgressCallback;
            GetDatas();
        }

        public override void dispose()
        {
            base.dispose();
            LoopDLUtil.GetInstance()._dlStatus -= DlStatusCallback;
            LoopDLUtil.GetInstance()._dlProgress -= DlProgressCallback;
        }

        /// <summary>
        /// The percent argument is not shown. _getDlProgressing reads the percent again from the
        /// database during the rebuild.
        /// </summary>
        void DlProgressCallback(string id, int percent)
        {
            // The window scope is entered so that setState runs inside this window's scope, even
            // when the event is raised from code outside the widget tree.
            using (WindowProvider.of(context).getScope())
            {
                setState(() =>
                {
                    _processingId = id;
                });
            }
        }

        /// <summary>
        /// As with progress, the status argument is not used; the rebuild calls getStatus for every
        /// row.
        /// </summary>
        void DlStatusCallback(string id, int status)
        {
            using (WindowProvider.of(context).getScope())
            {
                setState(() =>
                {
                    _processingId = id;
                });
            }
        }

        public override Widget build(BuildContext context)
        {
            return new Container(
                color: Colors.white,
                child: ListView.builder(
                    itemCount: datas == null ? 0 : datas.Count,
                    itemBuilder: (context1, index) =>
                    {
                        // Each closure below captures this row's song and index, so a tap acts on
                        // the item as it was when the row was built.
                        var song = datas[index];
                        return new GestureDetector(
                            child: new Container( //整个Item
                                height: 48,
                                child: new Row(
                                    mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                    children: new List<Widget>
                                    {
                                        new Row(//一行
                                            children: new List<Widget>
                                            {
                                                new Container(
                                                    width: 48,
                                                    height:48,
                                                    alignment: Alignment.center,
                                                    margin: EdgeInsets.only(left:54,right:20),
                                                    child: new Stack(
                                                        fit: StackFit.loose,
                                                        overflow: Overflow.clip,
                                                        children:new List<Widget>
                                                        {
                                                            new Offstage(
                                                                offstage: !isEditMode,  //true不显示占位，false显示
                                                                child: new GestureDetector(
                                                                    child: Image.asset("ic_delete", width: 24, height: 24),
                                                                    onTap: () =>{
                                                                        // Remove returns false if the song is already gone,
                                                                        // for example after a second tap before the rebuild.
                                                                        // The file and database deletes then run only once.
                                                                        // localPath points to the stored file only after
                                                                        // _getStatusWidget has filled it in for a finished
                                                                        // item.
                                                                        if(datas.Remove(song)){
                                                                            if(File.Exists(song.localPath)){
                                                                                File.Delete(song.localPath);
                                                                            }
                                                                            // The database row is removed as well, so GetDatas
                                                                            // will not bring the item back the next time this
                                                                            // page is created.
                                                                            SqliteHelper.GetInstance().delDLAudioItem(song.id);
                                                                            // The empty setState only triggers a rebuild; datas
                                                                            // has already shrunk, so itemCount drops by one.
                                                                            setState(() =>
                                                                            {
                                                                            });
                                                                        }
                                                                    }
                                                                )
                                                            ),
                                                            new Offstage(
                                                                offstage: isEditMode,  //true不显示占位，false显示
                                                                child: new Text(Convert.ToString(index+1), style: new TextStyle(fontSize: 12, color: CColor.a3))
                                                            ),
                                                        }
                                                    )
                                                ),
                                                new Text( song.title,maxLines: 1,softWrap:false,overflow:TextOverflow.ellipsis,style: new TextStyle(fontSize: 15,color: CColor.a3)),
                                            }
                                        ),
                                        new Container( // 末尾
                                            margin: EdgeInsets.only(right:24),
                                            child:_getStatusWidget(song)
                                        ),
                                    }
                                )
                            ),
                            onTap: () =>
                            {
                                //先获取到播放列表
                                AudioPlayer.getInstance().setPlayList(datas);
                                // The index is the row's position in datas at build time, and that
                                // is the same list just passed to setPlayList.
                                AudioPlayer.getInstance().setPlayerIndex(index);
                                Navigator.of(context).push(new MaterialPageRoute(builder: context2 =>
                                {
                                    return new AudioPlayerContent();
                                }
                                ));
                            }
                        );
                    }
                )
            );
        }

        /// <summary>
        /// This runs during build and mutates the song. For a finished download, url and localPath
        /// are both replaced with the stored path, so playback and deletion use the local file.
        /// </summary>
        Widget _getStatusWidget(Song song)
        {
            int status = getStatus(song.id);
            if (status == DL.Status.STATUS_FINISHED)
            {
                song.url = SqliteHelper.GetInstance().getDLPath(song.id);
                song.localPath = song.url;
            }
            return _getWidgetByStatus(status, song);
        }
        /// <summary>
        /// Each of the five known statuses has its own Offstage child, and only the one that
        /// matches is shown. Any other value shows nothing. All children are still built, so
        /// _getDlProgressing runs three times for every row.
        /// </summary>
        Widget _getWidgetByStatus(int status, Song song)
        {
            return new Stack(
                fit: StackFit.loose,
                overflow: Overflow.clip,
                children: new List<Widget>
                {
                    new Offstage(
                        offstage:  status != DL.Status.STATUS_WAITING,
                        child: _getStatusText("等待下载")
                    ),
                    new Offstage(
                        offstage:  status != DL.Status.STATUS_ERROR,
                        child: _getDlProgressing(song,status)
                    ),
                    new Offstage(
                        offstage:  status != DL.Status.STATUS_STOPPED,
                        child: _getDlProgressing(song,status)
                    ),
                    new Offstage(
                        offstage:  status != DL.Status.STATUS_FINISHED,
                        child: _getStatusText("")
                    ),
                    new Offstage(
                        offstage:  status != DL.Status.STATUS_DOWNLOADING,
                        child: _getDlProgressing(song,status)
                    ),
                }
            );
        }

        Widget _getStatusText(string msg)
        {
            return new Text(msg, style: new TextStyle(fontSize: 15, color: CColor.a3));
        }

        /// <summary>
        /// The text and the ring both use the percent read from the database. For example, 40 gives
        /// "40%" and an arc covering 40% of the circle. The icon and the tap action depend on the
        /// status passed in.
        /// </summary>
        Widget _getDlProgressing (Song song,int status)
        {
            int percent = getPercent(song.id);
            return new Row(
                mainAxisAlignment: MainAxisAlignment.center,
                children: new List<Widget>
                {
                    new Container(
                        margin: EdgeInsets.only(right: 8),
                        child: new Text(Convert.ToString(percent) + "%", style: new TextStyle(fontSize: 15, color: CColor.a3))
                    ),
                    new Container(
                        width: 24,
                        height: 24,
                        child: new Center(
                            child: new CustomPaint(
                                painter: new CustomProgressBar(
                                    progress: percent,
                                    bottomColor: CColor.a13,
                                    progressColor: CColor.a2
                                ),
                                child : new GestureDetector(
                                    child: Image.asset(getStatusIcon(status), width:24, height:24),
                                    onTap: () =>{
                                        // Offstage children receive no taps, so this handler only
                                        // fires in the visible downloading, stopped or error cell.
                                        // The finished and waiting branches cannot be reached from
                                        // the rows built above.
                                        if (status == DL.Status.STATUS_DOWNLOADING)
                                        {
                                            LoopDLUtil.GetInstance()._StopTask(song);
                                            //当前下载中的停止
                                        }
                                        else if (status == DL.Status.STATUS_FINISHED)
                                        {
                                            // 已下载的无动作
                                        }
                                        else if (status == DL.Status.STATUS_WAITING)
                                        {
                                            // 排队中的取消
                                            LoopDLUtil.GetInstance()._StopTask(song);
                                        }
                                        else if (status == DL.Status.STATUS_STOPPED || status == DL.Status.STATUS_ERROR)
                                        {
                                            //未下载/已暂停/下载失败的重新下载
                                            LoopDLUtil.GetInstance()._AddTask(song);
                                        }
                                    }
                                )
                            )
                        )
                    ),
                }
            );
        }

        /// <summary>
        /// Draws a 2-pixel ring in bottomColor and, over it, an arc in progressColor that starts at
        /// the top and grows clockwise in proportion to progress over max.
        /// </summary>
        private class CustomProgressBar : AbstractCustomPainter
        {
            private Color bottomColor;
            private Color progressColor;
            private int max;
            private int progress;

            private Paint bPaint;
            private Paint pPaint;
            /// <summary>
            /// max defaults to 100 because callers pass a percentage.
            /// </summary>
            public CustomProgressBar(int progress = 0, int max = 100, Color bottomColor = null, Color progressColor = null)
            {
                this.progress = progress;
                this.max = max;
                this.bottomColor = bottomColor;
                this.progressColor = progressColor;

                bPaint = new Paint();
                bPaint.color = bottomColor;
                bPaint.style = PaintingStyle.stroke;
                bPaint.maskFilter = MaskFilter.blur(BlurStyle.inner, 0);
                bPaint.strokeWidth = 2;

                pPaint = new Paint();
                pPaint.color = progressColor;
                pPaint.style = PaintingStyle.stroke;
                pPaint.strokeWidth = 2;
            }
            public override void paint(Canvas canvas, Size size)
            {
                // The centre (12, 12) and radius 12 are fixed and do not depend on size; they fit
                // the 24×24 container that holds this painter.
                canvas.drawCircle(new Offset(12, 12), 12, bPaint);
                // The start angle of -1.57 rad points straight up. The sweep is 2π·progress/max.
                // For example, progress 25 gives 360·25/100 = 90°, about 1.571 rad, a quarter
                // ring.
                canvas.drawArc(Rect.fromPoints(new Offset(0, 0), new Offset(24, 24)), -1.57f, Convert.ToSingle(360f * progress / max * Math.PI / 180), false, pPaint);
            }

            public override bool shouldRepaint(CustomPainter oldDelegate)
            {
                // Returning true repaints every frame. A new painter is created on every build
                // anyway, so there is no old value to compare.
                return true;
            }
        }

        /// <summary>
        /// Read from the database on every call; this is the only source of the percentages on
        /// screen.
        /// </summary>
        int getPercent(string id)
        {
            return SqliteHelper.GetInstance().GetDLPercent(id);
        }

        /// <summary>
        /// Read from the database on every call; this value is compared against the DL.Status
        /// constants above.
        /// </summary>
        int getStatus(string id)
        {
            return SqliteHelper.GetInstance().GetDLStatus(id);
        }


        /// <summary>
        /// Only an active download gets the downloading icon. Waiting, stopped, error and any other
        /// status all get the paused icon.
        /// </summary>
        string getStatusIcon(int status)
        {
            if (status == DL.Status.STATUS_DOWNLOADING)
            {
                return "ic_dl_ing";
            }
            return "ic_dl_paused";
        }
        /// <summary>
        /// No await is used, so this runs synchronously and loads all rows in a single setState.
        /// </summary>
        async void GetDatas()
        {
            setState(() =>
            {
                datas = SqliteHelper.GetInstance().GetAllDLAudioItems();
            });
        }
    }
}
