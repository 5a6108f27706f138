/*
 * Builds a menu screen: a horizontal gradient strip of four icons with captions, where tapping
 * outside an icon pops the current route. Mine lays out the row and supplies each AnimIcon with an
 * image asset name, a caption, a slide duration and a tap callback. StateAnimIcon slides its icon
 * up into place when it first appears. Durations of 500, 600, 700 and 800 ms make the icons arrive
 * one after another from left to right. Three callbacks push a new page onto the navigator, and
 * the feedback one calls into Android Java code instead.
 */
using System;
using System.Collections.Generic;
using Common;
using PageCollect;
using PageDL;
using Unity.UIWidgets.animation;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.scheduler;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine;
using Color = Unity.UIWidgets.ui.Color;
using Text = Unity.UIWidgets.widgets.Text;

namespace PageMine
{
    /// <summary>
    /// Holds the slide animation for one icon; the single-ticker mixin supplies the vsync that
    /// drives one AnimationController.
    /// </summary>
    class StateAnimIcon : SingleTickerProviderStateMixin<AnimIcon>
    {
        private AnimationController _controller;
        /// <summary>
        /// Fractional offset fed to SlideTransition, derived from _controller's 0 to 1 progress.
        /// </summary>
        private Animation<Offset> _animation;
        
        public override void initState()
        {
            base.initState();

            // widget.duration is read as milliseconds, so the 500 passed for the first icon gives
            // a half-second slide.
            _controller = new AnimationController(vsync: this, duration: TimeSpan.FromMilliseconds(widget.duration));
            // SlideTransition measures offsets in multiples of the child's size, so (0, 1) starts
            // the icon one full child height below its slot and (0, 0) is its resting place.
            _animation = new OffsetTween(new Offset(0, 1), new Offset(0, 0)).animate(parent: _controller);
        }

        public override void didChangeDependencies()
        {
            base.didChangeDependencies();
            // This runs right after initState and again whenever an inherited dependency changes,
            // so forward can be called more than once; once the controller is at its end it stays
            // there.
            if (_controller != null)
            {
                _controller.forward();
            }
        }

        public override void dispose()
        {
            // The controller was created with vsync: this, so it must be disposed when the state
            // goes away, or its ticker keeps running; before base.dispose, which checks the ticker.
            _controller.dispose();
            base.dispose();
        }

        public override Widget build(BuildContext context)
        {
            // Only the image is wrapped in the tap detector, so tapping the caption does not
            // trigger the callback.
            return new SlideTransition(
                position: _animation,
                child: new Container(
                    width: 50,
                    child: new Column(
                        mainAxisAlignment: MainAxisAlignment.center,
                        children: new List<Widget>
                        {
                            new GestureDetector(
                                onTap: ()=>widget._callback(),
                                child: Image.asset(widget.icon,width: 50, 
                                    height: 50, alignment: Alignment.center)
                                ),
                                new Container(
                                    margin: EdgeInsets.only(0f,12f,0f,0f),
                                    child: new Text(widget.title,
                                        style: new Unity.UIWidgets.painting.TextStyle(true, CColor.a9, fontSize: 15),
                                        textAlign: TextAlign.center))
                        })
                    )
                );
        }
    }
    public class Mine : Unity.UIWidgets.widgets.StatelessWidget
    {
        public override Widget build(BuildContext context)
        {
            // With five colours and no explicit stops they sit at 0, 0.25, 0.5, 0.75 and 1, so a2
            // fades into a12 across the first quarter of the width and the rest is flat a12.
            var decoration = new BoxDecoration(
                gradient: new LinearGradient(
                    begin: Alignment.centerLeft,
                    end: Alignment.centerRight,
                    colors: new List<Color> {CColor.a2,CColor.a12,CColor.a12,CColor.a12,CColor.a12}));
            // A tap on an icon image is taken by that icon's own inner GestureDetector, and taps
            // anywhere else on the strip close this route.
            return new GestureDetector(
                onTap: () => { Navigator.of(context).pop(); },
                child: new Container(
                    padding: EdgeInsets.only(48, 0, 48, 0),
                    decoration: decoration,
                    child: new Row(
                        mainAxisAlignment: MainAxisAlignment.spaceAround,
                        crossAxisAlignment: CrossAxisAlignment.baseline,
                        textBaseline: TextBaseline.alphabetic,
                        children: new List<Widget>
                        {
                            new AnimIcon("ic_collect", "收藏", 500,
                                () =>
                                {
                                    Navigator.of(context).push(new MaterialPageRoute(
                                        builder: (context1) => new Collect()
                                    ));
                                }),
                            new AnimIcon("ic_m_download", "下载", 600, () =>
                            {
                                Navigator.of(context).push(new MaterialPageRoute(
                                    builder: (context1) => new DLPage()
                                ));
                            }),
                            new AnimIcon("ic_feedback", "反馈", 700, () =>
                            {
                                // Goes through Unity's Java bridge to a static method, so it only
                                // has an effect in an Android build.
                                var androidJavaClass =
                                    new AndroidJavaClass("com.unity.android.helper.UtilsPlayer");
                                androidJavaClass.CallStatic("feedback");
                            }),
                            new AnimIcon("ic_about", "关于", 800, () =>
                            {
                                // Pushed above this route, so closing the About page leaves this
                                // menu showing again.
                                Navigator.of(context).push(new MaterialPageRoute(
                                    builder: (context1) => new About.About()
                                    ));
                            })
                        })));
        }
    }
}
