/*
 * Queues songs and downloads them one at a time. The first GetInstance call creates the instance,
 * and its constructor starts a background loop thread. Every 3 seconds the loop checks whether a
 * download thread is running. If none is, it takes the head of the queue and runs a new DLTask on
 * its own thread with a fresh cancellation source. Callers add, remove or stop songs from any
 * thread. The _dlProgress and _dlStatus callbacks are invoked from the download thread, not from
 * Unity's main thread.
 */
using System.Collections.Generic;
using System.Threading;
using Bean;
using Data;
using UnityEngine;
using System;

namespace DL
{
    public class LoopDLUtil
    {
        private static UnityEngine.Object singleLock = new UnityEngine.Object();
        private static LoopDLUtil _instance = null;

        /// <summary>
        /// Holds the most recently started task, so _StopTask can reach the running download.
        /// </summary>
        private DLTask _task;
        // Shared by the callers' threads and the polling thread, so every use holds its lock.
        private LinkedList<Song> _tasks = new LinkedList<Song>();

        private Thread _loopThread = null;
        private Thread _dlThread = null;

        private CancellationTokenSource _source;

        /// <summary>
        /// Set by callers and invoked by DLTask with the song id and a percentage.
        /// </summary>
        public Action<string, int> _dlProgress = null;
        /// <summary>
        /// Set by callers and invoked with the song id and a value from Status.
        /// </summary>
        public Action<string, int> _dlStatus = null;

        private LoopDLUtil()
        {
            _StartLoopTask();
        }

        public static LoopDLUtil GetInstance()
        {
            if (_instance == null)
            {
                lock (singleLock)
                {
                    if (_instance == null)
                    {
                        _instance = new LoopDLUtil();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Any loop thread that is still alive is interrupted first, and a new one is started with
        /// a fresh token.
        /// </summary>
        private void _StartLoopTask()
        {
            if (_loopThread != null && _loopThread.IsAlive)
            {
                _loopThread.Interrupt();
            }

            CancellationTokenSource source = new CancellationTokenSource();
            CancellationToken token = source.Token;

            _loopThread = new Thread(new ParameterizedThreadStart(_LoopTasks));
            _loopThread.Name = "loop to get Task";
            _loopThread.Priority = System.Threading.ThreadPriority.Normal;
            _loopThread.Start(token);
        }

        private void _LoopTasks(object obj)
        {
            CancellationToken token = (CancellationToken)obj;
            while (!token.IsCancellationRequested)
            {
                // A new download starts only after the previous download thread has ended, so at
                // most one DLTask runs at a time.
                if (_dlThread == null || !_dlThread.IsAlive)
                {
                    var song = _GetTaskItem();
                    if (song != null)
                    {
                        Debug.Log("start task-->" + song.ToString());


                        _task = new DLTask();
                        _task.song = song;

                        //新建源
                        CancellationTokenSource cSource = new CancellationTokenSource();
                        _task._setCancellationTokenSource(cSource);

                        _dlThread = new Thread(new ThreadStart(_task._Start));
                        _dlThread.Start();
                    }
                }

                // Polling only every 3 seconds means a queued song can wait up to that long before
                // it starts.
                Thread.Sleep(3000);
            }
        }


        /// <summary>
        /// On an empty list, First is null and reading .Value throws NullReferenceException. The
        /// catch turns that into a null return, which the loop treats as nothing to do.
        /// </summary>
        private Song _GetTaskItem()
        {
            Song item = null;
            try
            {
                lock (_tasks)
                {
                    item = _tasks.First.Value;
                    _tasks.RemoveFirst();
                }
            }
            catch (System.NullReferenceException)
            {

            }
            return item;
        }

        /// <summary>
        /// Nothing checks whether the song is already queued; adding it again queues a second
        /// entry.
        /// </summary>
        public void _AddTask(Song song)
        {
            SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_WAITING);
            lock (_tasks)
            {
                _tasks.AddLast(song);
            }

            if (_dlStatus != null)
            {
                _dlStatus(song.id, Status.STATUS_WAITING);
            }
        }

        /// <summary>
        /// Drops a queued song without changing its stored status or raising a callback.
        /// </summary>
        public void _RemoveTask(Song song)
        {
            lock (_tasks)
            {
                _tasks.Remove(song);
            }
        }

        /// <summary>
        /// LinkedList.Remove drops only the first matching entry. _stop has an effect only when the
        /// running task is for this song id.
        /// </summary>
        public void _StopTask(Song song)
        {
            SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_STOPPED);

            lock (_tasks)
            {
                _tasks.Remove(song);
            }

            if (_dlStatus != null)
            {
                _dlStatus(song.id, Status.STATUS_STOPPED);
            }

            if (_task != null)
            {
                _task._stop(song.id);
            }
        }
    }
}
