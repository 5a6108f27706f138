/*
 * Gathers string keys for player, timer, lock and download settings as static readonly fields; the
 * class holds no other state, so its public constructor gives an empty instance. Each key text
 * must stay unique, since two settings sharing a key would read and overwrite one value.
 */
namespace Common
{
    public class Constants
    {
        public Constants()
        {
        }

        // sleep timer
        internal static readonly string KEY_SLEEP = "_key_sleep_";

        // 是否锁定读音器锁屏控制
        internal static readonly string KEY_LOCK_PLAYER = "_key_lock_player_";

        // 只在wifi环境下下载
        internal static readonly string KEY_ONLY_WIFI_DL = "_key_only_wifi_dl_";

        // 提示4g环境下播放
        internal static readonly string KEY_4G_TIP = "_key_4g_tip_";

        internal static readonly string KEY_PLAYER_TIMER = "_key_player_timer_";
        /// <summary>
        /// These two keys begin with KEY_PLAYER_TIMER's text, yet each is a separate, complete key.
        /// </summary>
        internal static readonly string KEY_PLAYER_START = "_key_player_timer_start_";
        internal static readonly string KEY_PLAYER_DATE = "_key_player_timer_date_";

        internal static readonly string KEY_PLAYER_PLAYED_DURATION = "_key_player_timer_played_";

        internal static readonly string KEY_LOCK_TIMER_FIRST = "_key_lock_timer_first_";
        internal static readonly string KEY_LOCK_TIMER_SECOND = "_key_lock_timer_second_";
        internal static readonly string KEY_LOCK_TIMER_THIRD = "_key_lock_timer_third_";
        internal static readonly string KEY_LOCK_TIMER_FOURTH = "_key_lock_timer_fourth_";

        internal static readonly string KEY_LAST_LOG_TYPE = "_key_last_log_type_";
    }
}
