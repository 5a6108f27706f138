/*
 * Shows a small round cover image of the playing song that spins while a track is set and is
 * hidden when nothing plays. The state subscribes to the player's playing-item event in initState,
 * reads the current item in didChangeDependencies, and updates _PlayingItem from each event
 * through setState. One animation controller drives the rotation and restarts itself on
 * completion, so it loops. The _Deactivate flag gates starting the spin and handling events.
 * Tapping the button opens the full player page.
 */
using System;
using Bean;
using AudioManager;
using Unity.UIWidgets.animation;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using EdgeInsets = Unity.UIWidgets.painting.EdgeInsets;
using Image = Unity.UIWidgets.widgets.Image;
using BoxDecoration = Unity.UIWidgets.painting.BoxDecoration;
using TextStyle = Unity.UIWidgets.painting.TextStyle;
using Unity.UIWidgets.material;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using UnityEngine;
using ClipOval = Unity.UIWidgets.widgets.ClipOval;
namespace AudioPage
{
    class _StateAudioFloatBtn : SingleTickerProviderStateMixin<AudioFloatBtn>
    {
        /// <summary>
        /// Flipped on every deactivate call, so it alternates rather than tracking the current
        /// activation state.
        /// </summary>
        private bool _Deactivate;
        private Song _PlayingItem;
        /// <summary>
        /// Value 0 to 1 over 4000 ms, read by RotationTransition as turns, so one loop is one full
        /// revolution.
        /// </summary>
        private AnimationController _controller;
        public override void initState()
        {
            base.initState();
            
            
            AudioPlayer.getInstance().OnPlayingItemChanged += _OnPlayingItem;

            // Guards against building a second controller, and a second listener, if initState
            // runs again on this state.
            if (_controller == null)
            {
                _controller = new AnimationController(value: null,
                    duration: TimeSpan.FromMilliseconds(4000), 
                    vsync: this);
                _controller.addListener(() =>
                {
                    var status = _controller.status;
                    switch (status)
                    {
                        case AnimationStatus.dismissed:
                            break;
                        case AnimationStatus.forward:
                            break;
                        case AnimationStatus.reverse:
                            break;
                        // Resetting to 0 and going forward again makes the spin repeat every 4000
                        // ms without a separate repeat call.
                        case AnimationStatus.completed:
                            Debug.LogError("restart anim");
                            _controller.reset();
                            _controller.forward();
                            break;
                    }
                });
            }
        }

        public override void didChangeDependencies()
        {
            base.didChangeDependencies();
            // Picks up a track that was already playing before this button existed, so it shows
            // and spins at once.
            _PlayingItem = AudioPlayer.getInstance().getPlayingItem();
            _StartAnim();
        }

        public override void deactivate()
        {
            base.deactivate();
            // On the first deactivate this becomes true and the rotation snaps back to 0; on the
            // next call it flips back to false without restarting.
            _Deactivate = !_Deactivate;
            if (_Deactivate)
            {
                _controller.reset();
            }
        }

        public override void dispose()
        {
            // The controller's ticker comes from this mixin, so it is disposed before
            // base.dispose().
            _controller.dispose();
            base.dispose();
            // Unsubscribing keeps the player from calling setState on a disposed state.
            AudioPlayer.getInstance().OnPlayingItemChanged -= _OnPlayingItem;
        }

        private void _StartAnim()
        {
            if (_Deactivate == false && _PlayingItem != null)
            {
                // An early return stops a running spin from being driven again.
                if (_controller.isAnimating)
                {
                    return;
                }
                _controller.forward();   
            }
        }
        
        private void _OnPlayingItem(Song song)
        {
            // The player's event fires outside the widget's own callbacks, so setState and
            // controller calls run inside the widget's window scope.
            using (WindowProvider.of(context).getScope())
            {
                if (_Deactivate) return;
                setState(() =>
                {
                    _PlayingItem = song;
                });
                // When playback stops the rotation is reset to 0; the offstage check hides the
                // button. A track that starts sets it turning.
                if (_PlayingItem == null)
                {
                    // Resets only a running controller, and only when the song is cleared.
                    if (_controller != null)
                    {
                        if (_controller.isAnimating)
                        {
                            _controller.reset();   
                        }
                    }
                }
                else
                {
                    _StartAnim();
                }
            }
        }

        public override Widget build(BuildContext context)
        {
            return new Offstage(
                offstage:_PlayingItem == null,child: new GestureDetector(
                    child: new Container(
                        width: 34,
                        height: 34,
                        alignment: Alignment.centerLeft,
                        margin: EdgeInsets.only(right: 21, bottom: 26),
                        decoration: new BoxDecoration(
                            shape: BoxShape.circle
                        ),
                        child: 
                            new RotationTransition(
                                turns: _controller,
                                child: 
                                    new ClipOval(
                                        child: _GetCover() == "" ? null : Image.network(
                                            _GetCover(), 
                                            colorBlendMode: BlendMode.srcIn,
                                            filterMode: FilterMode.Bilinear
                                        )
                            )))
                    ,
                    onTap: () =>
                    {
                        Navigator.of(context).push(new MaterialPageRoute(
                             builder: (context1) => new AudioPlayerContent()
                        ));
                    }
                )
            );
        }

        /// <summary>
        /// Returns "" both when no song is set and when its pic is null or empty, so build needs a
        /// single check.
        /// </summary>
        private string _GetCover()
        {
            if (_PlayingItem == null)
            {
                return  "";
            }

            if (string.IsNullOrEmpty(_PlayingItem.pic))
            {
                return "";
            }
            return _PlayingItem.pic;
        }
    }
}
