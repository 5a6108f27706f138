using UnityEngine;

namespace Common
{
    /// <summary>
    /// 收集一些基础的ip接口
    /// </summary>
    public class BaseIP
    {
        public BaseIP()
        {
        }

        /// <summary>
        /// Service endpoints for the find, listen and books lists. SHEET_DATA and SEARCH end in an
        /// open query parameter, so the caller appends the id or search text, which must be
        /// URL-encoded.
        /// </summary>
        internal static readonly string FINDER = "http://api.audio-host.example/Publicapi/getFindData?package=test.test.test";
        internal static readonly string LISTEN = "http://api.audio-host.example/Publicapi/getListenData?package=test.test.test";
        internal static readonly string SHEET_DATA = "http://api.audio-host.example/Publicapi/getSongSheetData?package=test.test.test&id=";
        internal static readonly string SEARCH = "http://api.audio-host.example/Publicapi/search?package=test.test.test&search=";
        internal static readonly string PBOOK = "http://api.audio-host.example/Publicapi/getBooks?package=test.test.test";
    }
}
