/*
 * Integer download states stored in the database and sent to status callbacks, from 0 (waiting) to
 * 4 (error).
 */
namespace DL
{
    public class Status
    {
        internal static readonly int STATUS_WAITING = 0;
        internal static readonly int STATUS_DOWNLOADING = 1;
        internal static readonly int STATUS_STOPPED = 2;
        internal static readonly int STATUS_FINISHED = 3;
        internal static readonly int STATUS_ERROR = 4;
    }
}
