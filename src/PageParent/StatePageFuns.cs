/*
 * Builds a settings page with two persisted switches (download only on Wi-Fi, and a reminder when
 * switching to 4G), a sleep-timer row, a cache-clearing row and a logout button. initState seeds
 * every field before the first build: the switches from PlayerPrefs, the timer from SleepManager
 * and the cache label from a folder measurement. It then subscribes to LogTool's login events and
 * asks LogTool to check the login state, so the result arrives through the handlers. dispose
 * removes those handlers. The switch, dialog and login callbacks each change a field inside
 * setState, and build redraws the page from those fields.
 */
using Common;
using System;
using System.Collections.Generic;
using System.IO;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine;
using TextStyle = Unity.UIWidgets.painting.TextStyle;

namespace PageParent
{
    /// <summary>
    /// Holds the page's display state, which build reads and the switch, dialog and LogTool
    /// callbacks change.
    /// </summary>
    class StatePageFuns : State<PageFuns>
    {
        /// <summary>
        /// Mirrors KEY_ONLY_WIFI_DL, which is stored as 1 or 0.
        /// </summary>
        private bool isWifiLock = false;
        /// <summary>
        /// Gets no value until initState reads KEY_4G_TIP with a default of 1, so the reminder is
        /// on when the key was never written.
        /// </summary>
        private bool is4GTip;
        /// <summary>
        /// Sleep delay in minutes, where 0 means the timer is off; this copy changes only through
        /// the SleepDialog callback.
        /// </summary>
        private int _SleepTimer;
        /// <summary>
        /// Set only by the LogTool callbacks, and it decides whether the logout button is shown.
        /// </summary>
        private bool isLoged;
        /// <summary>
        /// Shows "0B" only until initState measures the cache folder.
        /// </summary>
        string cacheSize = "0B";
        public override void initState()
        {
            base.initState();
            _SleepTimer = SleepManager.getInstance().timers;
            // A missing key gives the default 0, so Wi-Fi-only download starts off.
            isWifiLock = PlayerPrefs.GetInt(Constants.KEY_ONLY_WIFI_DL, 0) == 1;
            is4GTip = PlayerPrefs.GetInt(Constants.KEY_4G_TIP, 1) == 1;
            cacheSize = _GetCacheSize();
            // Both handlers are attached before _checkLogState runs, so a result that LogTool
            // raises at once during that call still reaches this page.
            LogTool._getInstance()._logSucess += _logSucess;
            LogTool._getInstance()._logFailed += _logFailed;
            LogTool._getInstance()._checkLogState();
        }

        public override void dispose()
        {
            base.dispose();
            // Detaching the handlers keeps the LogTool singleton from calling back into a state
            // that has been disposed.
            LogTool._getInstance()._logSucess -= _logSucess;
            LogTool._getInstance()._logFailed -= _logFailed;
        }

        /// <summary>
        /// The name and cover arguments are ignored, and a successful login only reveals the logout
        /// button.
        /// </summary>
        private void _logSucess(string name, string cover)
        {
            // The call comes from LogTool rather than from a widget event, so the window scope is
            // entered before setState schedules the rebuild.
            using (WindowProvider.of(context).getScope())
            {
                setState(() =>
                {
                    isLoged = true;
                });
            }
        }
        /// <summary>
        /// The failure data is ignored, and any failure hides the logout button.
        /// </summary>
        private void _logFailed(string data)
        {
            using (WindowProvider.of(context).getScope())
            {
                setState(() =>
                {
                    isLoged = false;
                });
            }
        }
        private string _GetSleep()
        {
            // A value of 0 shows the "off" label instead of a minute count.
            if (_SleepTimer == 0)
            {
                return "不开启";
            }
            // For example, 30 yields "30分钟后", which is the number followed by a minutes suffix.
            return Convert.ToString(_SleepTimer) + "分钟后";
        }

        private string _GetCacheSize()
        {
            // Measures only the download/cache folder under persistentDataPath, and Utils formats
            // the byte total into the label text.
            return Utils._FormatSize(Utils._GetFolderSize(Application.persistentDataPath + "/download/cache"));
        }

        public override Widget build(BuildContext context)
        {
            // The rows sit in a vertical scroll view, so they can still be reached when the screen
            // is shorter than the column.
            return new SingleChildScrollView(
                scrollDirection: Axis.vertical,
                child: new Column(
                    children: new List<Widget>{
                        new Row(
                            mainAxisAlignment: MainAxisAlignment.spaceBetween,
                            children: new List<Widget>{
                                new Text(
                                    "仅WIFI下载",
                                    style: new TextStyle(color: CColor.a3,fontSize: 13),
                                    maxLines:1,
                                    overflow:TextOverflow.ellipsis,
                                    softWrap:false
                                    ),
                                new Switch(null,isWifiLock,(isActive) =>
                                {
                                    setState(() =>
                                    {
                                        // Switch reports a nullable bool, and a null value leaves
                                        // both the field and the stored preference unchanged.
                                        if(isActive.HasValue)
                                        {
                                            isWifiLock = isActive.Value;
                                            // The value is written right away, so the next
                                            // initState restores the same position.
                                            PlayerPrefs.SetInt(Constants.KEY_ONLY_WIFI_DL, isWifiLock ? 1 : 0);
                                        }
                                    });
                                },CColor.a2,CColor.a5,CColor.a4,CColor.a10)
                            }
                            ),
                        new Row(
                            mainAxisAlignment: MainAxisAlignment.spaceBetween,
                            children: new List<Widget>{
                                new Text(
                                    "切换4G提醒",
                                    style: new TextStyle(color: CColor.a3,fontSize: 13),
                                    maxLines:1,
                                    overflow:TextOverflow.ellipsis,
                                    softWrap:false
                                    ),
                                new Switch(null,is4GTip,(isActive) =>
                                {
                                    setState(() =>
                                    {
                                        if(isActive.HasValue)
                                        {
                                            is4GTip = isActive.Value;
                                            // Stored as 1 or 0 to match the read in initState,
                                            // where a missing key counts as on.
                                            PlayerPrefs.SetInt(Constants.KEY_4G_TIP, is4GTip? 1 : 0);
                                        }
                                    });
                                },CColor.a2,CColor.a5,CColor.a4,CColor.a10)
                            }
                            ),
                        new Container(margin: EdgeInsets.only(0,16,0,16),child:new Row(
                            mainAxisAlignment: MainAxisAlignment.spaceBetween,
                            children: new List<Widget>{
                                new Text(
                                    "睡眠模式",
                                    style: new TextStyle(color: CColor.a3,fontSize: 13),
                                    maxLines:1,
                                    overflow:TextOverflow.ellipsis,
                                    softWrap:false
                                    ),
                                new Container(width:68,alignment:Alignment.center,
                                    child:new GestureDetector(child:new Text(
                                        _GetSleep(),
                                        style: new TextStyle(color: CColor.a4,fontSize: 12)),
                                        onTap:()=>{
                                            // Tapping the sleep label opens SleepDialog, and its
                                            // callback supplies the chosen minutes.
                                            DialogUtils.showDialog(context,true,(context1)=>{
                                                return new SleepDialog((value)=>{
                                                    setState(() => 
                                                    {
                                                        // Only this page's copy is updated, and the label
                                                        // rebuilds through _GetSleep.
                                                        _SleepTimer = value;
                                                    });
                                                });
                                            });
                                        })
                                    )
                            }
                        )),
                        new Container(margin: EdgeInsets.only(0,16,0,16),child:new Row(
                            mainAxisAlignment: MainAxisAlignment.spaceBetween,
                            children: new List<Widget>{
                                new Text(
                                    "清除缓存",
                                    style: new TextStyle(color: CColor.a3,fontSize: 13),
                                    maxLines:1,
                                    overflow:TextOverflow.ellipsis,
                                    softWrap:false
                                    ),
                                new GestureDetector(child:new Container(alignment:Alignment.center,
                                    child:new Text(
                                        cacheSize,
                                        style: new TextStyle(color: CColor.a4,fontSize: 12))),
                                        onTap:()=>{
                                            DialogUtils.showDialog(context,true,(context1)=>{
                                                // The dialog receives the current label text, and
                                                // its callback passes true only when the user
                                                // confirms the clear.
                                                return new CacheClearTip(cacheSize,(state) =>
                                                {
                                                    if(state)
                                                    {
                                                        // Any exception is absorbed here, whether the folder
                                                        // is missing or a file is locked, so a failed delete
                                                        // never reaches the dialog callback.
                                                        try
                                                        {   DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/download/cache");
                                                            // Passing true deletes the cache folder together
                                                            // with everything inside it, including the folder
                                                            // itself.
                                                            di.Delete(true);
                                                        }
                                                        catch(Exception)
                                                        {}
                                                        // The label is measured again, so files that
                                                        // could not be deleted are still counted.
                                                        setState(() =>
                                                        {
                                                            cacheSize = _GetCacheSize();
                                                        });
                                                    }
                                                });
                                            });
                                        })
                            }
                        )),
                        new Offstage(offstage:!isLoged,child:new GestureDetector(child:new Container(
                            padding: EdgeInsets.only(24,8,24,8),
                            decoration:new BoxDecoration(
                                border:Border.all(CColor.a6,1.0f),
                                borderRadius:BorderRadius.all(16.0f)),
                            child:new Text(
                                    "退出登录",
                                    style: new TextStyle(color: CColor.a6,fontSize: 15))),onTap:()=>{
                                        // isLoged is not cleared here, so the button stays visible
                                        // until a LogTool callback sets it to false.
                                        LogTool._getInstance()._logOut();
                                    }
                        ))
                
                    }
                )
            );
        }

    }
}
