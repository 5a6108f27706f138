/*
 * Decides whether parental settings in PlayerPrefs block playback, using a lock window that
 * differs on weekdays and weekends and a daily limit in minutes. _StartPlay stores a start time,
 * and _EndPlay adds the minutes since then to the day's stored total, so each session needs a
 * start before its end. _IsPlayBlocked combines the window check with the limit check. Times are
 * saved with DateTime.ToString and read back with DateTime.Parse, so both depend on the same
 * current culture.
 */
using System;
using UnityEngine;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.material;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.widgets;
using Common;

namespace ParentControler
{
    public class ParentControler
    {
        /// <summary>
        /// True means playback is blocked: either inside a locked window or over
        /// the daily limit.
        /// </summary>
        public bool _IsPlayBlocked()
        {
            if(_IsInControlTime() || _IsOutOfPlayerDuration())
            {
                //这两种情况，则不允许播放
                return true;
            }
            return false;
        }

        /** 开始计时播放时长 */
        public void _StartPlay()
        {
            // Overwrites any earlier start, so calling this twice before _EndPlay drops the
            // minutes between the two calls.
            PlayerPrefs.SetString(Constants.KEY_PLAYER_START, DateTime.Now.ToString());
        }

        /** App退出到后台 离开页面 结束计时 */
        public void _EndPlay()
        {
            string now = DateTime.Now.ToString();

            // With no recorded start the default is now itself, so the session adds zero minutes.
            string start = PlayerPrefs.GetString(Constants.KEY_PLAYER_START, now);

            TimeSpan tsNow = new TimeSpan(DateTime.Parse(now).Ticks);
            TimeSpan tsStart = new TimeSpan(DateTime.Parse(start).Ticks);

            // Duration makes the gap positive even if the start lies after now. The later int cast
            // truncates, so a session of 59 seconds adds 0 and one of 2 minutes 50 seconds adds 2.
            TimeSpan tsSub = tsNow.Subtract(tsStart).Duration();

            //利用TimeSpan.TotalMinutes属性求出相差的分钟数
            int iMinute = (int)tsSub.TotalMinutes;

            int iPlayed = PlayerPrefs.GetInt(Constants.KEY_PLAYER_PLAYED_DURATION, 0);

            // Minutes stored under another day's date are that day's, not today's.
            if (!DateTime.Parse(PlayerPrefs.GetString(Constants.KEY_PLAYER_DATE, now)).ToString("yyyy-MM-dd").Equals(DateTime.Parse(now).ToString("yyyy-MM-dd")))
            {
                // The whole session counts for the day it ended, even when it started before
                // midnight.
                iPlayed = 0;
            }
            
            PlayerPrefs.SetInt(Constants.KEY_PLAYER_PLAYED_DURATION, iMinute + iPlayed);
            // Stamps the day the total belongs to, which the date checks here and in
            // _IsOutOfPlayerDuration read.
            PlayerPrefs.SetString(Constants.KEY_PLAYER_DATE, now);
        }

        /// <summary>
        /// true 超出时长
        /// </summary>
        /// <returns></returns>
        public bool _IsOutOfPlayerDuration()
        {
            /** 已经观看的 */
            int alreadyPlayed = 0;

            string date = DateTime.Now.ToString("yyyy-MM-dd");
            // With no stored date the default is today, so the stored total is kept.
            string oldDate = DateTime.Parse(PlayerPrefs.GetString(Constants.KEY_PLAYER_DATE, date)).ToString("yyyy-MM-dd");

            // A new day also zeroes the stored total here, so a check can reset it before the next
            // _EndPlay runs.
            if (!date.Equals(oldDate))
            {
                /** 如果与当天日期不符 重置play_played */
                PlayerPrefs.SetInt(Constants.KEY_PLAYER_PLAYED_DURATION, 0);
                alreadyPlayed = 0;
            }else{
                alreadyPlayed = PlayerPrefs.GetInt(Constants.KEY_PLAYER_PLAYED_DURATION, 0);
            }
            
            // -1 means no limit was set, and the method then returns false.
            int parentSet = PlayerPrefs.GetInt(Constants.KEY_PLAYER_TIMER, -1);

            if (parentSet == -1)
            {
                return false;
            }
            // The comparison is strict: with a limit of 30, exactly 30 minutes played still allows
            // play and 31 blocks it.
            if (alreadyPlayed > parentSet)
            {
                return true;
            }
            return false;
        }

        //锁屏 倒计时
        public bool _IsInControlTime()
        {
            //未开启时间限制 内部不用锁定
            if(PlayerPrefs.GetInt(Constants.KEY_LOCK_PLAYER, 0) != 1)
            {
                return false;
            }

            //用户开启时间限制
            //1 周一到周五
            //2 周休
            TimeSpan lockFirst = default(TimeSpan);
            TimeSpan lockSecond = default(TimeSpan);

            TimeSpan current = DateTime.Now.TimeOfDay;

            // DayOfWeek counts Sunday as 0 and Saturday as 6, so 1 to 5 are Monday to Friday.
            int day = (int)System.DateTime.Now.DayOfWeek;

            if (day >= 1 && day <= 5)
            {
                // With no saved times both bounds are midnight, and the strict tests below then
                // never lock.
                string lockFrom = PlayerPrefs.GetString(Constants.KEY_LOCK_TIMER_FIRST, "00:00");
                string lockTo = PlayerPrefs.GetString(Constants.KEY_LOCK_TIMER_SECOND, "00:00");

                lockFirst = DateTime.Parse(lockFrom).TimeOfDay;
                lockSecond = DateTime.Parse(lockTo).TimeOfDay;
            }
            else if (day == 0 || day == 6)
            {
                string lockFrom = PlayerPrefs.GetString(Constants.KEY_LOCK_TIMER_THIRD, "00:00");
                string lockTo = PlayerPrefs.GetString(Constants.KEY_LOCK_TIMER_FOURTH, "00:00");

                lockFirst = DateTime.Parse(lockFrom).TimeOfDay;
                lockSecond = DateTime.Parse(lockTo).TimeOfDay;
            }

            //计算本地时间在配置的时间内
            // A start later than the end is a period over midnight, from the start until the end
            // time on the next day.
            if (lockFirst > lockSecond ? current > lockFirst || current < lockSecond : current > lockFirst && current < lockSecond)
            {
                return true;
            }
            return false;
        }
    }
}
