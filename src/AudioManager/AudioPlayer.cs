/*
 * Wraps a native Android audio player (a Java object of class
 * com.unity.android.helper.player.AudioPlayer) in a lazily created singleton that also keeps a
 * playlist, the current index and a play mode. Playback calls go straight to the Java object.
 * Playlist navigation picks an index from the mode, stores that song and plays its url. Native
 * callbacks reach ListenerAdapter, pass to IAudioPlayerListener and are queued through Loom onto
 * the main thread, where progress and state events are raised and a finished or failed track
 * advances the playlist. The Java listener is registered once, from the private constructor, so
 * getInstance must run before any callback can arrive.
 */
using System;
using System.Collections.Generic;
using Bean;
using Common;
using UnityEngine;

namespace AudioManager
{
    /// <summary>
    /// 音乐播放器API
    /// </summary>
    public class AudioPlayer
    {
        // 音乐播放器

        internal static readonly string PLAYER_MODE_CYCLE = "_player_mode_cycle_";
        /// <summary>
        /// The mode strings are compared with Equals, so only these exact values steer playNext,
        /// playPrevious and updatePlayerMode.
        /// </summary>
        internal static readonly string PLAYER_MODE_SINGLE = "_player_mode_single_";
        internal static readonly string PLAYER_MODE_RANDOM = "_player_mode_random_";

        /// <summary>
        /// Created on first use by getPlayer; every native call goes through this one Java object.
        /// </summary>
        private AndroidJavaObject player;
        private static UnityEngine.Object singleLock = new UnityEngine.Object();
        private static AudioPlayer _instance = null;
        private Song playingItem;
        private System.Random random = new System.Random();
        private List<Song> datas = new List<Song>();
        /// <summary>
        /// -1 means no song has been chosen yet; in cycle mode the first playNext moves it to 0 and
        /// the first playPrevious wraps it to the last song.
        /// </summary>
        private int playerIndex = -1;
        /// <summary>
        /// Starts in cycle mode, and only updatePlayerMode changes it.
        /// </summary>
        private String playerMode = PLAYER_MODE_CYCLE;


        #region implement AudioPlayerListener
        public interface AudioPlayerListener
        {
            void onProgress(int total, int current);

            void onCompleted();

            void onError();

            void onPlayerStateChanged(bool isPlaying);
        }


        /// <summary>
        /// Holds no state of its own; each handler looks up the singleton through getInstance when
        /// the queued action runs instead of keeping a reference.
        /// </summary>
        private class IAudioPlayerListener : AudioPlayerListener
        {
            public void onProgress(int total, int current)
            {
                Action action = () =>
                {
                    if (AudioPlayer.getInstance().OnProgressChanged != null)
                    {
                        AudioPlayer.getInstance().OnProgressChanged(total, current);
                    }
                };
                //调用Loom的QueueOnMainThread方法，在主线程中执行这个委托对象
                Loom.QueueOnMainThread(action);
            }

            public void onCompleted()
            {
                Debug.LogError("audio player onCompleted");
                // Passes false so single-repeat mode replays the same track when it finishes; like
                // progress, the playlist moves on the main thread.
                Loom.QueueOnMainThread(() => getInstance().playNext(false));


            }

            public void onError()
            {
                // An error is handled the same way as completion: the next track under the current
                // mode starts, or in single mode the same track plays again.
                Debug.LogError("audio player onError");
                Loom.QueueOnMainThread(() => getInstance().playNext(false));
            }

            public void onPlayerStateChanged(bool isPlaying)
            {
                // Like progress, this event is queued from the Java callback thread to the main
                // thread.
                Loom.QueueOnMainThread(() =>
                {
                    if (AudioPlayer.getInstance().OnPlayStateChanged != null)
                    {
                        AudioPlayer.getInstance().OnPlayStateChanged(isPlaying);
                    }
                });
            }
        }

        /// <summary>
        /// AndroidJavaProxy dispatches calls on the named Java interface to these private methods
        /// by name, so their names and parameter types must match the Java side.
        /// </summary>
        private class ListenerAdapter : AndroidJavaProxy
        {
            private readonly AudioPlayerListener listener;

            public ListenerAdapter(AudioPlayerListener listener) : base("com.unity.android.helper.player.AudioPlayerListener")
            {
                this.listener = listener;
            }

            private void onProgress(int total, int current)
            {
                // A NullReferenceException raised while forwarding progress is swallowed here, so
                // it does not travel back across the Java call.
                try
                {
                    if (listener != null)
                    {
                        listener.onProgress(total, current);
                    }

                }
                catch (System.NullReferenceException)
                {

                }
            }

            private void onCompleted()
            {
                if (listener != null)
                {
                    listener.onCompleted();
                }
            }

            private void onError()
            {
                if (listener != null)
                {
                    listener.onError();
                }
            }

            private void onPlayerStateChanged(bool isPlaying)
            {
                if (listener != null)
                {
                    listener.onPlayerStateChanged(isPlaying);
                }
            }
        }


        #endregion


        /**
         * 音乐播放器
         */


        private AudioPlayer()
        {
            // Registering here ties the single Java listener to the single instance, because the
            // constructor runs only once.
            setAudioPlayerListener();
        }
        public static AudioPlayer getInstance()
        {
            if (AudioPlayer._instance == null)
            {
                // The second null check inside the lock stops two threads that both saw null from
                // each building a player.
                lock (singleLock)
                {
                    //只允许一个实例
                    if (AudioPlayer._instance == null)
                    {
                        AudioPlayer._instance = new AudioPlayer();
                    }
                }
            }
            return AudioPlayer._instance;
        }

        public event Action<Song> OnPlayingItemChanged;
        public event Action<bool> OnPlayStateChanged;
        public event Action<String> OnPlayModeChanged;

        public event Action<int, int> OnProgressChanged;

        /// <summary>
        /// Rotates the mode from cycle to single to random and back to cycle, then reports the new
        /// mode; for example, single becomes random.
        /// </summary>
        public void updatePlayerMode()
        {
            if (playerMode.Equals(PLAYER_MODE_CYCLE))
            {
                playerMode = PLAYER_MODE_SINGLE;

            }
            else if (playerMode.Equals(PLAYER_MODE_RANDOM))
            {
                playerMode = PLAYER_MODE_CYCLE;
            }
            else if (playerMode.Equals(PLAYER_MODE_SINGLE))
            {
                playerMode = PLAYER_MODE_RANDOM;
            }
            if (OnPlayModeChanged != null)
            {
                OnPlayModeChanged.Invoke(playerMode);
            }

        }

        public String getPlayerMode()
        {
            return playerMode;
        }

        public Song getPlayingItem()
        {
            return playingItem;
        }

        private void getPlayer()
        {
            if (player == null)
            {
                player = new AndroidJavaObject("com.unity.android.helper.player.AudioPlayer");
            }
        }

        private void setAudioPlayerListener()
        {
            getPlayer();
            ListenerAdapter adapter = new ListenerAdapter(new IAudioPlayerListener());
            player.Call("setListener", adapter);
        }

        /// <summary>
        /// Copies the items into the owned list rather than keeping plist; playerIndex and
        /// playingItem are left as they were.
        /// </summary>
        public void setPlayList(List<Song> plist)
        {
            datas.Clear();
            if (plist != null && plist.Count > 0)
            {
                datas.AddRange(plist);
            }
        }

        public List<Song> getPlaylist()
        {
            // Returns the internal list itself, so a caller who changes it changes what navigation
            // walks through.
            return datas;
        }


        /**
         * 设置播放的索引并播放该项
         */
        public void setPlayerIndex(int index)
        {
            // index must lie in 0 to datas.Count - 1, or datas[index] throws, and this includes an
            // empty playlist; listeners hear about the new item before native playback starts.
            playerIndex = index;

            playingItem = datas[index];
            Debug.Log(playingItem.ToString());
            if (OnPlayingItemChanged != null)
            {
                OnPlayingItemChanged(playingItem);
            }
            Debug.LogError("play path-->" + playingItem.url);
            play(playingItem.url);
        }

        /**
         * 播放音乐
         */
        public void play(String url)
        {
            // Plays any url directly without touching playingItem or playerIndex, so playlist
            // navigation does not take this track into account.
            getPlayer();
            player.Call("play", url);
        }

        /**
         * 继续播放
         */
        public void resume()
        {
            getPlayer();
            player.Call("resume");
        }



        /**
         * 暂停音乐
         */
        public void pause()
        {
            getPlayer();
            player.Call("pause");
        }

        /**
         *  停止播放
         */
        public void stop()
        {
            // 手动停止播放，清除当前播放项
            playingItem = null;
            // Listeners receive null here, which tells them nothing is playing.
            if (OnPlayingItemChanged != null)
            {
                OnPlayingItemChanged(playingItem);
            }
            getPlayer();
            player.Call("stop");
        }

        public void updatePlayState()
        {
        }


        /// <summary>
        /// 加载上一首
        /// </summary>
        /// <param name="force">是否强制 true 忽略播放模式直接加载上一首</param>
        public void playPrevious(bool force)
        {
            // Cycle mode wraps below zero to the end: with 5 songs, index 0 becomes 4.
            if (playerMode.Equals(PLAYER_MODE_CYCLE))
            {
                playerIndex--;
                if (playerIndex < 0)
                {
                    playerIndex = datas.Count - 1;
                }
            }
            else if (playerMode.Equals(PLAYER_MODE_RANDOM))
            {
                // Random mode ignores both direction and force, and may pick the current index
                // again.
                playerIndex = random.Next(datas.Count);
            }
            else if (playerMode.Equals(PLAYER_MODE_SINGLE))
            {
                // Without force, single mode keeps the index, so the same song restarts.
                if (force)
                {
                    playerIndex--;
                    if (playerIndex < 0)
                    {
                        playerIndex = datas.Count - 1;
                    }
                }

            }
            // Even when the index has not changed, setPlayerIndex plays the song again and fires
            // OnPlayingItemChanged.
            setPlayerIndex(playerIndex);
        }

        /// <summary>
        /// 加载下一首
        /// 在播放完成时调用 false
        /// </summary>
        /// <param name="force">是否强制 true 忽略播放模式直接加载下一首</param>
        public void playNext(bool force)
        {
            if (playerMode.Equals(PLAYER_MODE_CYCLE))
            {
                playerIndex++;
                // With 5 songs, index 4 wraps back to 0.
                if (playerIndex >= datas.Count)
                {
                    playerIndex = 0;
                }
            }
            else if (playerMode.Equals(PLAYER_MODE_RANDOM))
            {
                playerIndex = random.Next(datas.Count);
            }
            else if (playerMode.Equals(PLAYER_MODE_SINGLE))
            {
                if (force)
                {
                    playerIndex++;
                    if (playerIndex >= datas.Count)
                    {
                        playerIndex = 0;
                    }
                }
            }
            setPlayerIndex(playerIndex);
        }


        /**
         * 跳到position位置进行播放
         */
        public void seekTo(int position)
        {
            getPlayer();
            player.Call("seekTo", position);
        }

        public bool isPlaying()
        {
            getPlayer();

            // Asks the Java object on every call; no play state is cached on this side.
            return player.Call<bool>("isPlaying");
        }

        public void release()
        {
            getPlayer();
            player.Call("release");
            player.Dispose();
        }

    }


}
